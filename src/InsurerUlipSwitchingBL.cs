using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MI;
using Bralerio.Shared.VMGold.MI;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
    /// <summary>
    /// Business layer for ULIP fund switching, passing calls through to the InsurerUlipSwitching
    /// transaction DAL. Exceptions are not wrapped.
    /// </summary>
    public class InsurerUlipSwitchingBL
    {
        ITransactionDAL iTransactionDAL = null;
        DataLib dataLibrary = null;
        DataRow dataRow = null;

        /// <summary>
        /// Consturctor of InsurerUlipSwitchingBL class
        /// </summary>
        public InsurerUlipSwitchingBL()
        {
        }

        /// <summary>
        /// to hold database connections and database specific objects
        /// </summary>
        public DataLib DataLibrary
        {
            // Assign this before the first data call. The DAL is created from it once and kept
            // afterwards.
            set { dataLibrary = value; }
            get { return dataLibrary; }
        }

        private void CreateDALInstance()
        {
            // Created on first use and cached for the life of the instance.
            if (this.iTransactionDAL == null)
                this.iTransactionDAL = TransactionDALFactory.GetTransactionDAL(MITransaction.InsurerUlipSwitching, this.dataLibrary);
        }

        /// <summary>
        /// Method to get Primary Key fields of the master table
        /// </summary>
        /// <param name="sortColumn">Primary Key fields of the master table separated by comma</param>
        /// <returns></returns>
        public DataTable GetMasterKeyData(string sortColumn)
        {
            //Create instance of InsurerUlipSwitchingDAL
            this.CreateDALInstance();

            //Call GetMasterKeyData method of InsurerUlipSwitchingDAL class
            return this.iTransactionDAL.GetMasterKeyData(sortColumn);
        }

        /// <summary>
        ///  Method to get GetData Data BY objID
        /// </summary>
        /// <param name="objID">ID </param>
        /// <returns>DataRow</returns>
        public DataRow GetMasterRow(object objID)
        {
            // While no row is cached, the DAL fetches the row for objID. Otherwise a detached
            // NewRow from the cached row's table is returned and objID is ignored.
            if (this.dataRow == null)
            {                
                //Create instance of InsurerUlipSwitchingDAL
                this.CreateDALInstance();

                //Call GetMasterRow method of InsurerUlipSwitchingDAL object
                return this.iTransactionDAL.GetMasterRow(objID);
            }
            else
            {
                this.dataRow = this.dataRow.Table.NewRow();
                return dataRow;
            }
        }


        /// <summary>
        /// Method to get Master and Details data and return it as a DataSet
        /// </summary>
        /// <param name="parameters">DBParameters containing the parameters to pass to the method that gets the set of data as parameters</param>
        /// <returns></returns>
        public DataSet GetMasterDetailData(DBParameters parameters)
        {
            //Create instance of InsurerUlipSwitchingDAL
            this.CreateDALInstance();

            //Call GetMasterDetailData method of InsurerUlipSwitchingDAL class
            return this.iTransactionDAL.GetMasterDetailData(parameters);
        }


        /// <summary>
        /// Method to call the Save method of the DAL of InsurerUlipSwitchingDAL
        /// </summary>
        /// <param name="masterRow">DataRow Object containign row data to be saved</param>
        /// <returns></returns>
        public bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet)
        {
            //Create instance of InsurerUlipSwitchingDAL
            this.CreateDALInstance();

            //Call Save method of InsurerUlipSwitchingDAL object
            return this.iTransactionDAL.SaveMasterDetails(masterRow, detailsDataSet);
        }

        public bool SaveMaster(DataRow dataRow)
        {
            //Create instance of InsurerUlipSwitchingDAL
            this.CreateDALInstance();

            //Call Save method of InsurerUlipSwitchingDAL object
            return this.iTransactionDAL.SaveMaster(dataRow);
        }

        /// <summary>
        /// tranId is passed to the DAL unchanged as the master key.
        /// </summary>
        public bool DeleteMaster(object tranId)
        {
            //Create instance of InsurerUlipSwitchingDAL
            this.CreateDALInstance();

            //Call Delete method of InsurerUlipSwitchingDAL object
            return this.iTransactionDAL.DeleteMaster(tranId);
        }
    }
}
