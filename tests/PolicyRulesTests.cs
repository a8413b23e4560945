/*
 * Checks InsurerPolicyBL's policy rules and PremiumDepositBL's duplicate-deposit warning against a
 * live database. Broken rules surface as the application exception carrying exactly one Error
 * whose message joins every failed rule, so the assertions look for message fragments. Products
 * 901 and 902 are seeded before every test. The schedule checks use the PremiumScheduleData table
 * when the set has one, and otherwise the dues stored for the policy.
 */
using System;
using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MI;
using Bralerio.AppServices.Exception;
using Bralerio.Shared.DataAccess;
using Npgsql;
using Xunit;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI.Tests
{
    /// <summary>
    /// The policy and deposit rules, with AppName "MI" (testhost.dll.config) and two products:
    /// 901 with upper limits, and 902 without them and discontinued in 2020.
    /// </summary>
    public class PolicyRulesTests
    {
        private readonly DataLib db = new DataLib();
        private readonly InsurerPolicyBL policyBL;

        public PolicyRulesTests()
        {
            // ON CONFLICT DO NOTHING lets each test instance run the same inserts over rows left
            // by earlier ones. For 902, zero maximum term, age and sum and a zero ceasing age lift
            // those limits, and false drops the equal-term rule.
            using (NpgsqlCommand command = new NpgsqlCommand(
                "INSERT INTO \"Product\" VALUES (901, 5, 30, true, 18, 60, 65, 10000, 1000000, NULL), (902, 10, 0, false, 21, 0, 0, 50000, 0, @DiscDate) ON CONFLICT DO NOTHING;"
                + "INSERT INTO \"ProductMode\" VALUES (901, 'Y', 1000, 100000), (901, 'Q', 300, 30000), (902, 'Y', 2000, 0) ON CONFLICT DO NOTHING", this.db.Connection))
            {
                command.Parameters.AddWithValue("DiscDate", new DateTime(2020, 1, 1));
                command.ExecuteNonQuery();
            }
            this.policyBL = new InsurerPolicyBL { DataLibrary = this.db };
        }

        /// <summary>
        /// Fails unless the action throws the application exception with exactly one error, and
        /// returns that error.
        /// </summary>
        private static Error SingleError(Action action)
        {
            return Assert.Single(Assert.Throws<Bralerio.AppServices.Exception.Exception>(action).ErrorCollection);
        }

        [Fact]
        public void PolicyInsideEveryRulePasses()
        {
            // Term 20 lies in 5 to 30, and age 30 plus term 20 is 50, under 65. Sum 100000 and
            // yearly premium 5000 fall inside 901's limits.
            Assert.True(this.policyBL.Validatepolicy(RecordKeepingTests.NewPolicy(this.policyBL, 901, 20, 20, "Y", 100000m, 5000m), 30));
        }

        [Fact]
        public void BrokenRulesAreReportedTogether()
        {
            // Term 40 exceeds 30, and premium term 35 differs from it. Age 50 plus term 40 passes
            // ceasing age 65, sum 5000 is under 10000, and 901 has no monthly mode.
            DataRow policy = RecordKeepingTests.NewPolicy(this.policyBL, 901, 40, 35, "M", 5000m, 500m);

            Error error = SingleError(() => this.policyBL.Validatepolicy(policy, 50));

            Assert.Equal(ErrorTypes.ValidationError, error.ErrorType);
            Assert.Equal(SeverityTypes.Medium, error.ErrorSeverity);
            Assert.Equal("Term", error.ErrorSource);
            Assert.Contains("Term should be between 5 And 30.", error.ErrorMessage);
            Assert.Contains("Premium Paying Term should be same as Term.", error.ErrorMessage);
            Assert.Contains("not available for Age 50 and Term 40", error.ErrorMessage);
            Assert.Contains("Premium Ceasing Age (65)", error.ErrorMessage);
            Assert.Contains("Sum Assured should be between 10000 And 1000000.", error.ErrorMessage);
            Assert.Contains("Monthly mode is not allowed for this product.", error.ErrorMessage);
            // Age 50 lies inside 18 to 60 and 901 has no discontinuation date, so neither of those
            // rules appears.
            Assert.DoesNotContain("Life Assured's Age", error.ErrorMessage);
            Assert.DoesNotContain("discontinued", error.ErrorMessage);
            Assert.EndsWith("Do you want to continue?", error.ErrorMessage);
        }

        [Fact]
        public void LimitWithNoMaximumIsWordedAsGreaterThan()
        {
            // Against 902, age 18 is under 21, sum 1000 is under 50000 and premium 100 is under
            // the yearly minimum 2000. Each of these limits has maximum 0, hence the "greater
            // than" wording.
            DataRow policy = RecordKeepingTests.NewPolicy(this.policyBL, 902, 15, 12, "Y", 1000m, 100m);

            Error error = SingleError(() => this.policyBL.Validatepolicy(policy, 18));

            Assert.Equal("Age", error.ErrorSource);
            Assert.Contains("Life Assured's Age should be greater than 21.", error.ErrorMessage);
            Assert.Contains("Sum Assured should be greater than 50000.", error.ErrorMessage);
            Assert.Contains("Premium should be greater than 2000.", error.ErrorMessage);
            Assert.Contains("This product is discontinued", error.ErrorMessage);
            // Term 15 meets minimum 10 with no maximum, and 902 lets premium term 12 differ from
            // it.
            Assert.DoesNotContain("Term", error.ErrorMessage);
        }

        [Fact]
        public void SavingWithScheduleStoresTheDerivedDates()
        {
            DataRow policy = RecordKeepingTests.NewPolicy(this.policyBL, 901, 20, 15, "Q", 100000m, 1500m);
            this.policyBL.SaveMasterDetails(policy, RecordKeepingTests.Schedule("Q", new DateTime(2024, 5, 15)));

            // A fresh instance reads the stored row, so the dates come from the database and not
            // from the row that was saved.
            DataRow stored = new InsurerPolicyBL { DataLibrary = this.db }.GetMasterRow(policy["PoliKey"]);
            // For a May 2024 commencement, premium term 15 gives 2039 and term 20 gives 2044.
            // Quarterly steps from May give Feb, May, Aug and Nov.
            Assert.Equal(new DateTime(2039, 5, 15), stored["PremEndDate"]);
            Assert.Equal(new DateTime(2044, 5, 15), stored["MatuDate"]);
            Assert.Equal("Feb,May,Aug,Nov", stored["PremMont"]);
        }

        [Fact]
        public void ScheduleInTheDetailSetMustAgreeWithThePolicy()
        {
            DataRow policy = RecordKeepingTests.NewPolicy(this.policyBL, 901, 20, 20, "Q", 100000m, 1500m);

            // A half-yearly schedule for a quarterly policy is rejected, with source PremSchedule.
            Error modeError = SingleError(() => this.policyBL.ValidatePremiumSchedule(policy,
                RecordKeepingTests.Schedule("H", new DateTime(2024, 5, 15))));
            Assert.Equal("PremSchedule", modeError.ErrorSource);
            // A quarterly schedule holding only the August due is rejected too, while May and
            // August together pass.
            SingleError(() => this.policyBL.ValidatePremiumSchedule(policy, RecordKeepingTests.Schedule("Q", new DateTime(2024, 8, 15))));
            this.policyBL.ValidatePremiumSchedule(policy, RecordKeepingTests.Schedule("Q", new DateTime(2024, 5, 15), new DateTime(2024, 8, 15)));
        }

        [Fact]
        public void WithoutADetailTableTheStoredScheduleIsChecked()
        {
            DataRow policy = RecordKeepingTests.NewPolicy(this.policyBL, 901, 20, 20, "Y", 100000m, 5000m);
            this.policyBL.SaveMaster(policy);
            // Without a PremiumScheduleData table the stored dues are checked, and a policy saved
            // without details has none.
            SingleError(() => this.policyBL.ValidatePremiumSchedule(policy, new DataSet()));

            this.policyBL.SaveMasterDetails(policy, RecordKeepingTests.Schedule("Y", new DateTime(2024, 5, 15), new DateTime(2025, 5, 15)));
            this.policyBL.ValidatePremiumSchedule(policy, new DataSet());
        }

        [Fact]
        public void DepositOnADateAlreadyPaidWarnsUnlessDishonoured()
        {
            PremiumDepositBL bl = new PremiumDepositBL { DataLibrary = this.db };
            // A random key keeps deposits stored by earlier runs on the same date out of the
            // count.
            int poliKey = Random.Shared.Next(1000000, int.MaxValue);
            DataRow first = bl.GetMasterRow();
            first["PoliKey"] = poliKey;
            first["TranDate"] = new DateTime(2025, 3, 1);
            first["Amount"] = 500m;
            first["Dishonoured"] = false;
            Assert.True(bl.ValidatePremium(first));
            bl.SaveMaster(first);
            // Once the deposit is saved, its own TranID excludes it from the duplicate count.
            Assert.True(bl.ValidatePremium(first));

            DataRow second = bl.GetMasterRow();
            // Copying every value and clearing TranID makes an unsaved deposit on the same policy
            // and date, whose count includes the first one.
            second.ItemArray = first.ItemArray;
            second["TranID"] = DBNull.Value;
            Error warning = SingleError(() => bl.ValidatePremium(second));
            Assert.Equal(ErrorTypes.Warning, warning.ErrorType);
            Assert.Equal("1", warning.ErrorSource);

            // A dishonoured deposit raises no duplicate warning.
            second["Dishonoured"] = true;
            Assert.True(bl.ValidatePremium(second));
        }
    }
}
