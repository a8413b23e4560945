// The library's example: what a caller's screen does to enter a new policy with its premium schedule.
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Npgsql;

// Seeds product 1 with a quarterly mode, fills a new policy row and checks it against the product
// rules for a 35-year-old. It then saves the policy with a two-due schedule and reads it back with
// its stored dues and derived dates. The read-back works because the save writes the generated
// PoliKey into the same row.
DataLib dataLib = new DataLib();

// Product masters are kept by another part of the larger program; here one is added directly.
using (NpgsqlCommand command = new NpgsqlCommand("INSERT INTO \"Product\" (\"ProdID\", \"MinTerm\", \"MaxTerm\", \"MinAge\", \"MaxAge\", \"PremCeasingAge\", \"MinSumAssu\")"
    + " VALUES (@ProdID, 5, 30, 18, 60, 70, 10000) ON CONFLICT DO NOTHING;"
    + " INSERT INTO \"ProductMode\" VALUES (@ProdID, @PaymMode, 500, 50000) ON CONFLICT DO NOTHING", dataLib.Connection))
{
    command.Parameters.AddWithValue("ProdID", 1);
    command.Parameters.AddWithValue("PaymMode", "Q");
    // ON CONFLICT DO NOTHING lets a rerun keep the product already stored instead of failing.
    command.ExecuteNonQuery();
}

InsurerPolicyBL policyBL = new InsurerPolicyBL { DataLibrary = dataLib };
DataRow policy = policyBL.GetMasterRow();
policy["ProdID"] = 1;
policy["CommDate"] = new DateTime(2024, 5, 15);
policy["DueDate"] = new DateTime(2024, 5, 15);
policy["Term"] = 20;
policy["PremTerm"] = 15;
policy["PaymMode"] = "Q";
policy["SumAssu"] = 500000m;
policy["BasiPrem"] = 2500m;
Console.WriteLine("Policy passes the product rules: " + policyBL.Validatepolicy(policy, 35));

// The table must be named PremiumScheduleData, since the save finds the detail rows by that name.
// Its columns become InsurerPolicyDue columns beside PoliKey.
DataTable schedule = new DataTable("PremiumScheduleData");
schedule.Columns.Add("DueDate", typeof(DateTime));
schedule.Columns.Add("PaymMode", typeof(string));
schedule.Rows.Add(new DateTime(2024, 5, 15), "Q");
schedule.Rows.Add(new DateTime(2024, 8, 15), "Q");
DataSet details = new DataSet();
details.Tables.Add(schedule);
policyBL.SaveMasterDetails(policy, details);

DataRow stored = policyBL.GetMasterRow(policy["PoliKey"]);
// The "@PoliKey" parameter becomes the filter "PoliKey" = @PoliKey, and the dues stored under it
// come back as the PremiumScheduleData table.
Console.WriteLine("Saved policy " + stored["PoliKey"] + " with " + policyBL.GetMasterDetailData(new DBParameters { new DBParameter("@PoliKey", stored["PoliKey"]) })
    .Tables["PremiumScheduleData"].Rows.Count + " premium dues");
// From commencement 2024-05-15, premium term 15 gives 2039-05-15 and term 20 gives 2044-05-15.
// Quarterly steps from May give Feb,May,Aug,Nov.
Console.WriteLine("PremEndDate: " + ((DateTime)stored["PremEndDate"]).ToString("yyyy-MM-dd"));
Console.WriteLine("MatuDate:    " + ((DateTime)stored["MatuDate"]).ToString("yyyy-MM-dd"));
Console.WriteLine("PremMont:    " + stored["PremMont"]);
