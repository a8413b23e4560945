using System;
using System.Data;
using Bralerio.AppServices.Bridge.VMGold.MI.LookUp;
using Bralerio.AppServices.IBridge.VMGold.MI.LookUp;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.IBridge.VMGold.MI.LookUp
{
    /// <summary>
    /// Reads the look-up data of the MI screens.
    /// </summary>
    public interface ILookUpBridge
    {
        DataTable LookUpData(MILookUpType lookUpType, DBParameters parameters);
    }
}

namespace Bralerio.AppServices.BridgeFactory.VMGold.MI.LookUp
{
    public class LookUpBridgeFactory
    {
        /// <summary>
        /// A look-up bridge on the DataLib, or on one built from the ConnectionString setting when
        /// that is null.
        /// </summary>
        public ILookUpBridge GetLookUpBridge(DataLib dataLibrary)
        {
            return new LookUpBridge(dataLibrary ?? new DataLib());
        }
    }
}

namespace Bralerio.AppServices.Bridge.VMGold.MI.LookUp
{
    public class LookUpBridge : ILookUpBridge
    {
        private readonly DataLib dataLibrary;

        public LookUpBridge(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }

        /// <summary>
        /// For InsurerPolicyDue: the stored premium schedule of the policy named by @PoliKey.
        /// </summary>
        public DataTable LookUpData(MILookUpType lookUpType, DBParameters parameters)
        {
            switch (lookUpType)
            {
                case MILookUpType.InsurerPolicyDue:
                    return this.dataLibrary.GetDataTable("SELECT \"PoliKey\", \"DueDate\", \"PaymMode\" FROM \"InsurerPolicyDue\" WHERE \"PoliKey\" = @PoliKey ORDER BY \"DueDate\"",
                        parameters, "InsurerPolicyDue");
                default:
                    throw new ArgumentOutOfRangeException("lookUpType");
            }
        }
    }
}
