using System;
using System.Collections.Generic;
using System.Globalization;
using Bralerio.AppServices.Bridge.VMGold.MI.CommonLib;
using Bralerio.AppServices.IBridge.VMGold.MI.CommonLib;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.IBridge.VMGold.MI.CommonLib
{
    /// <summary>
    /// Works out a policy's derived dates and premium months.
    /// </summary>
    public interface ICalculatorBridge
    {
        DateTime GetPremEndDate(DateTime commDate, short premTerm);

        DateTime GetMaturityDate(DateTime commDate, short term);

        string GetPremMonthString(DateTime commDate, string paymMode);
    }
}

namespace Bralerio.AppServices.BridgeFactory.VMGold.MI.CommonLib
{
    public class CommonLibBridgeFactory
    {
        /// <summary>
        /// The calculator needs no database, so the DataLib is not kept.
        /// </summary>
        public CommonLibBridgeFactory(DataLib dataLibrary)
        {
        }

        public ICalculatorBridge GetCalculatorBridge()
        {
            return new CalculatorBridge();
        }
    }
}

namespace Bralerio.AppServices.Bridge.VMGold.MI.CommonLib
{
    public class CalculatorBridge : ICalculatorBridge
    {
        public DateTime GetPremEndDate(DateTime commDate, short premTerm)
        {
            return commDate.AddYears(premTerm);
        }

        public DateTime GetMaturityDate(DateTime commDate, short term)
        {
            return commDate.AddYears(term);
        }

        /// <summary>
        /// The months premiums fall due in, stepping from the commencement month by the payment
        /// mode's interval, as three-letter names in calendar order joined by ","; "" for an
        /// unknown mode. A single premium falls due in the commencement month alone.
        /// </summary>
        public string GetPremMonthString(DateTime commDate, string paymMode)
        {
            int step;
            switch (paymMode)
            {
                case "Y": case "S": step = 12; break;
                case "H": step = 6; break;
                case "Q": step = 3; break;
                case "M": step = 1; break;
                default: return "";
            }
            List<string> months = new List<string>();
            for (int month = 1; month <= 12; month++)
                if ((month + 12 - commDate.Month) % step == 0)
                    months.Add(CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(month));
            return string.Join(",", months);
        }
    }
}
