using Bralerio.AppServices.DataAccess.DAL.VMGold.MI;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.DataAccess.DALFactory.VMGold.MI
{
    /// <summary>
    /// Gives the data access of each transaction. A null DataLib means one built from the
    /// ConnectionString setting.
    /// </summary>
    public static class TransactionDALFactory
    {
        public static ITransactionDAL GetTransactionDAL(MITransaction transaction, DataLib dataLibrary)
        {
            dataLibrary = dataLibrary ?? new DataLib();
            // A policy keeps its premium schedule, named "PremiumScheduleData" in the DataSets,
            // in InsurerPolicyDue. The other transactions have no detail table.
            if (transaction == MITransaction.InsurerPolicy)
                return new TransactionDAL(dataLibrary, "InsurerPolicy", "PoliKey", "InsurerPolicyDue", "PremiumScheduleData");
            return new TransactionDAL(dataLibrary, transaction.ToString(), "TranID", null, null);
        }
    }

    /// <summary>
    /// Gives the common data access on the DataLib it is built with, or on one built from the
    /// ConnectionString setting when that is null.
    /// </summary>
    public class CommonLibDALFactory
    {
        private readonly DataLib dataLibrary;

        public CommonLibDALFactory(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }

        public IProductInfoDAL GetProductInfoDAL()
        {
            return new ProductInfoDAL(this.dataLibrary ?? new DataLib());
        }
    }
}
