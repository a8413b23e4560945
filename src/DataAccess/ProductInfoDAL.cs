/*
 * Answers each product rule with one query against Product or ProductMode and reports pass or
 * fail. Through ref parameters it hands back the limits a caller needs to word its message.
 * Nothing is cached, so every check reads the current rows. The range checks share InRange, where
 * a zero maximum means no upper limit, so a product stored with zero maxima is bounded only from
 * below.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.DAL.VMGold.MI
{
    /// <summary>
    /// Reads the product rules from Product and ProductMode. A maximum of 0 means no upper limit.
    /// </summary>
    public class ProductInfoDAL : IProductInfoDAL
    {
        private readonly DataLib dataLibrary;

        public ProductInfoDAL(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }

        /// <summary>
        /// An unknown product yields an empty table, and Rows[0] then throws.
        /// </summary>
        private DataRow GetProduct(int prodID)
        {
            return this.dataLibrary.GetDataTable("SELECT * FROM \"Product\" WHERE \"ProdID\" = @ProdID",
                new DBParameters { new DBParameter("@ProdID", prodID) }, "Product").Rows[0];
        }

        /// <summary>
        /// The premium limits of the product's payment mode (0 and 0 where the mode is not
        /// allowed) and the number of its rows.
        /// </summary>
        private DataRow GetProductMode(int prodID, string paymMode)
        {
            // An aggregate without GROUP BY returns one row even when nothing matches, so Rows[0]
            // exists for a mode the product lacks; Modes is then 0 and both limits are 0.
            return this.dataLibrary.GetDataTable("SELECT coalesce(max(\"MinPrem\"), 0) AS \"MinPrem\", coalesce(max(\"MaxPrem\"), 0) AS \"MaxPrem\", count(*) AS \"Modes\""
                + " FROM \"ProductMode\" WHERE \"ProdID\" = @ProdID AND \"PaymMode\" = @PaymMode",
                new DBParameters { new DBParameter("@ProdID", prodID), new DBParameter("@PaymMode", paymMode) }, "ProductMode").Rows[0];
        }

        /// <summary>
        /// Example: InRange(35, 5, 30) is false, while InRange(5000, 2000, 0) is true because a
        /// maximum of 0 drops the upper bound.
        /// </summary>
        private static bool InRange(double value, double min, double max)
        {
            return value >= min && (max == 0 || value <= max);
        }

        public bool ValidProdTerm(int prodID, short term, ref int min, ref int max)
        {
            DataRow product = this.GetProduct(prodID);
            min = Convert.ToInt32(product["MinTerm"]);
            max = Convert.ToInt32(product["MaxTerm"]);
            return InRange(term, min, max);
        }

        public bool ValidPremTerm(int prodID, short term, short premTerm)
        {
            // Fails only when the product demands equal terms and they differ, for example term 40
            // with premium term 35.
            return !(Convert.ToBoolean(this.GetProduct(prodID)["SamePremTerm"]) && premTerm != term);
        }

        public bool ValidProdAge(int prodID, int age, ref int min, ref int max)
        {
            DataRow product = this.GetProduct(prodID);
            min = Convert.ToInt32(product["MinAge"]);
            max = Convert.ToInt32(product["MaxAge"]);
            return InRange(age, min, max);
        }

        public bool ValidPremCeasingAge(int prodID, int age, short term, ref int ceasingAge)
        {
            ceasingAge = Convert.ToInt32(this.GetProduct(prodID)["PremCeasingAge"]);
            // A ceasing age of 0 disables the rule; otherwise age 50 with term 40 reaches 90 and
            // fails against a ceasing age of 65.
            return !(ceasingAge > 0 && age + term > ceasingAge);
        }

        public bool ValidProdSum(int prodID, double sum, ref double min, ref double max)
        {
            DataRow product = this.GetProduct(prodID);
            min = Convert.ToDouble(product["MinSumAssu"]);
            max = Convert.ToDouble(product["MaxSumAssu"]);
            return InRange(sum, min, max);
        }

        public bool ValidPremMode(int prodID, string paymMode)
        {
            // count(*) comes back as a 64-bit integer, hence ToInt64.
            return Convert.ToInt64(this.GetProductMode(prodID, paymMode)["Modes"]) > 0;
        }

        public bool ValidProdPrem(int prodID, double premium, string paymMode, ref double min, ref double max)
        {
            DataRow productMode = this.GetProductMode(prodID, paymMode);
            min = Convert.ToDouble(productMode["MinPrem"]);
            max = Convert.ToDouble(productMode["MaxPrem"]);
            return InRange(premium, min, max);
        }

        /// <summary>
        /// True when the product was not yet discontinued on the commencement date.
        /// </summary>
        public bool IsProductInForce(int prodID, DateTime commDate)
        {
            object discDate = this.GetProduct(prodID)["DiscDate"];
            // The comparison is strict, so a policy commencing on the discontinuation date itself
            // counts as discontinued.
            return discDate == DBNull.Value || commDate < Convert.ToDateTime(discDate);
        }

        /// <summary>
        /// The number of stored deposits of the row's policy on the row's date, the row itself left
        /// out.
        /// </summary>
        public int IsPremDepoEntryExist(DataRow depositRow)
        {
            // IS DISTINCT FROM keeps a saved row from counting itself. A row whose TranID is still
            // null is distinct from every stored row, so all deposits of that policy and date are
            // counted, for example 1 when one matching deposit is already stored.
            return Convert.ToInt32(this.dataLibrary.GetDataTable("SELECT count(*) FROM \"PremiumDeposit\" WHERE \"PoliKey\" = @PoliKey AND \"TranDate\" = @TranDate"
                + " AND \"TranID\" IS DISTINCT FROM @TranID", new DBParameters { new DBParameter("@PoliKey", depositRow["PoliKey"]),
                new DBParameter("@TranDate", depositRow["TranDate"]), new DBParameter("@TranID", depositRow["TranID"]) }, "PremiumDeposit").Rows[0][0]);
        }
    }
}
