/*
 * Integration tests that run business-logic classes against a real database: each test makes a row
 * with GetMasterRow, saves it with SaveMaster or SaveMasterDetails, reads it back by key, and then
 * deletes it. Every business object in a test shares the test's DataLib. The assembly attribute
 * stops tests from running at the same time against that database. Two helpers build a policy row
 * and a premium-schedule DataSet for the policy tests.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.BusinessLogic.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI.Tests
{
    /// <summary>
    /// Record keeping of every transaction on the database that setup-db.sh creates.
    /// </summary>
    public class RecordKeepingTests
    {
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so each test gets its own DataLib.
        /// All objects within a test share it, and the rollback test relies on that.
        /// </summary>
        private readonly DataLib db = new DataLib();

        /// <summary>
        /// Fills a fresh master row from bl with commencement and due dates fixed at 15 May 2024.
        /// The caller supplies the product, terms, mode, SumAssu and BasiPrem.
        /// </summary>
        internal static DataRow NewPolicy(InsurerPolicyBL bl, int prodID, int term, int premTerm, string mode, decimal sum, decimal premium)
        {
            DataRow policy = bl.GetMasterRow();
            policy["ProdID"] = prodID;
            policy["CommDate"] = new DateTime(2024, 5, 15);
            policy["DueDate"] = new DateTime(2024, 5, 15);
            policy["Term"] = term;
            policy["PremTerm"] = premTerm;
            policy["PaymMode"] = mode;
            policy["SumAssu"] = sum;
            policy["BasiPrem"] = premium;
            return policy;
        }

        internal static DataSet Schedule(string mode, params DateTime?[] dueDates)
        {
            // The table must be named PremiumScheduleData, because the policy tests read the
            // stored schedule back under that name.
            DataTable schedule = new DataTable("PremiumScheduleData");
            schedule.Columns.Add("DueDate", typeof(DateTime));
            schedule.Columns.Add("PaymMode", typeof(string));
            foreach (DateTime? dueDate in dueDates)
                schedule.Rows.Add((object)dueDate ?? DBNull.Value, mode);
            DataSet details = new DataSet();
            details.Tables.Add(schedule);
            return details;
        }

        [Theory]
        [InlineData(typeof(PremiumDepositBL))]
        [InlineData(typeof(CommissionReceiptsBL))]
        [InlineData(typeof(CommissionRecoveryBL))]
        [InlineData(typeof(InsurerUlipWithdrawalBL))]
        [InlineData(typeof(InsurerUlipAdjustmentBL))]
        [InlineData(typeof(InsurerUlipSwitchingBL))]
        [InlineData(typeof(InsurerUlipTopUpBL))]
        public void TransactionIsAddedReadListedChangedAndDeleted(Type blType)
        {
            // The dynamic type binds these calls at run time, so one test body serves every listed
            // type that has these members.
            dynamic bl = Activator.CreateInstance(blType);
            bl.DataLibrary = this.db;

            DataRow row = bl.GetMasterRow(null);
            row["PoliKey"] = 7;
            row["TranDate"] = new DateTime(2025, 1, 10);
            row["Amount"] = 100m;
            Assert.True(bl.SaveMasterDetails(row, new DataSet()));
            // The save fills in TranID, so a DBNull here would mean no key was assigned.
            object key = row["TranID"];
            Assert.NotEqual(DBNull.Value, key);

            DataRow read = bl.GetMasterRow(key);
            Assert.Equal(100m, (decimal)read["Amount"]);
            read["Amount"] = 250m;
            Assert.True(bl.SaveMaster(read));
            DataSet stored = bl.GetMasterDetailData(new DBParameters { new DBParameter("@TranID", key) });
            Assert.Equal(250m, (decimal)Assert.Single(stored.Tables[0].Rows.Cast<DataRow>())["Amount"]);

            DataTable keys = bl.GetMasterKeyData("TranID");
            Assert.Contains(keys.Rows.Cast<DataRow>(), keyRow => keyRow["TranID"].Equals(key));

            Assert.True(bl.DeleteMaster(key));
            // After a delete, reading the key returns null, and a second delete returns false
            // instead of throwing.
            Assert.Null(bl.GetMasterRow(key));
            Assert.False(bl.DeleteMaster(key));
        }

        [Fact]
        public void PolicyIsKeptWithItsPremiumSchedule()
        {
            InsurerPolicyBL bl = new InsurerPolicyBL { DataLibrary = this.db };
            DataRow policy = NewPolicy(bl, 901, 20, 20, "H", 100000m, 5000m);
            Assert.True(bl.SaveMasterDetails(policy, Schedule("H", new DateTime(2024, 5, 15), new DateTime(2024, 11, 15))));
            // PoliKey is read only after the save, which fills it in.
            object key = policy["PoliKey"];

            DBParameters byKey = new DBParameters { new DBParameter("@PoliKey", key) };
            DataSet stored = bl.GetMasterDetailData(byKey);
            Assert.Single(stored.Tables["InsurerPolicy"].Rows);
            Assert.Equal(2, stored.Tables["PremiumScheduleData"].Rows.Count);

            policy["BasiPrem"] = 6000m;
            Assert.True(bl.SaveMaster(policy));
            Assert.Equal(6000m, (decimal)bl.GetMasterRow(key)["BasiPrem"]);
            Assert.Contains(bl.GetMasterKeyData("PoliKey").Rows.Cast<DataRow>(), keyRow => keyRow["PoliKey"].Equals(key));

            Assert.True(bl.DeleteMaster(key));
            Assert.Null(bl.GetMasterRow(key));
            // Deleting the policy also removes its schedule rows, checked with the same key
            // parameter.
            Assert.Empty(bl.GetMasterDetailData(byKey).Tables["PremiumScheduleData"].Rows);
        }

        [Fact]
        public void FailedScheduleSaveStoresNothing()
        {
            InsurerPolicyBL bl = new InsurerPolicyBL { DataLibrary = this.db };
            // The count of existing keys is taken first, so the test can show afterwards that the
            // failed save added no policy.
            int before = bl.GetMasterKeyData("PoliKey").Rows.Count;
            DataRow policy = NewPolicy(bl, 901, 20, 20, "Y", 100000m, 5000m);

            // The second schedule row has a null due date, and saving it throws.
            Assert.Throws<Bralerio.AppServices.Exception.Exception>(() => bl.SaveMasterDetails(policy, Schedule("Y", new DateTime(2024, 5, 15), null)));

            // PoliKey is still DBNull and the key count is unchanged, so the policy row was not
            // kept either.
            Assert.Equal(DBNull.Value, policy["PoliKey"]);
            Assert.Equal(before, bl.GetMasterKeyData("PoliKey").Rows.Count);
        }

        [Fact]
        public void CommissionRecoveryWorksOnTheConfiguredDatabase()
        {
            // Unlike the other tests, no DataLibrary is assigned here, so the object runs as
            // constructed on its own.
            CommissionRecoveryBL bl = new CommissionRecoveryBL();
            DataRow row = bl.GetMasterRow();
            row["PoliKey"] = 8;
            row["TranDate"] = new DateTime(2025, 2, 1);
            row["Amount"] = 40m;
            Assert.True(bl.SaveMaster(row));

            DataSet stored = bl.GetMasterDetailData(new DBParameters { new DBParameter("@TranID", row["TranID"]) });
            Assert.Equal(40m, (decimal)Assert.Single(stored.Tables[0].Rows.Cast<DataRow>())["Amount"]);
            Assert.True(bl.DeleteMaster(row["TranID"]));
        }

        [Fact]
        public void RolledBackUnitOfWorkLeavesNoRecord()
        {
            // The transaction starts on the shared DataLib before either object exists. One object
            // receives it through the constructor and the other through the property, so both
            // saves fall inside it.
            this.db.BeginTransaction();
            CommissionRecoveryBL byConstructor = new CommissionRecoveryBL(this.db);
            CommissionRecoveryBL byProperty = new CommissionRecoveryBL { DataLibrary = this.db };
            DataRow first = byConstructor.GetMasterRow();
            first["Amount"] = 10m;
            DataRow second = byProperty.GetMasterRow();
            second["Amount"] = 20m;
            Assert.True(byConstructor.SaveMasterDetails(first, null));
            Assert.True(byProperty.SaveMaster(second));
            this.db.RollbackTransaction();

            // Both TranID values were assigned before the rollback, yet neither row can be read
            // afterwards.
            Assert.Null(byConstructor.GetMasterRow(first["TranID"]));
            Assert.Null(byConstructor.GetMasterRow(second["TranID"]));
        }
    }
}
