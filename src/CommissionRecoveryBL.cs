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
    /// Business layer for commission recovery. It passes calls through to the CommissionRecovery
    /// transaction DAL without wrapping exceptions, so DAL and system exceptions reach the caller
    /// as thrown.
    /// </summary>
    public class CommissionRecoveryBL
    {
        ITransactionDAL iTransactionDAL = null;
        DataLib dataLibrary = null;

        /// <summary>
        /// Consturctor of CommissionRecoveryBL class
        /// </summary>
        public CommissionRecoveryBL()
        {
        }

        /// <summary>
        /// Use this constructor to supply the connection.
        /// </summary>
        public CommissionRecoveryBL(DataLib dataLib)
        {
            // The DAL built on first use takes this value and keeps it for the life of the
            // instance.
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// Method to get Primary Key fields of the master table
        /// </summary>
        /// <param name="sortColumn">Primary Key fields of the master table separated by comma</param>
        /// <returns></returns>
        public DataTable GetMasterKeyData(string sortColumn)
        {
            //Create instance of CommissionRecoveryDAL
            this.CreateDALInstance();

            //Call GetMasterKeyData method of CommissionRecoveryDAL class
            return this.iTransactionDAL.GetMasterKeyData(sortColumn);
        }

        /// <summary>
        ///  Method to get GetData Data BY primaryKey
        /// </summary>
        /// <param name="primaryKey">ID </param>
        /// <returns>DataRow</returns>
        public DataRow GetMasterRow(object primaryKey)
        {
            //Create instance of CommissionRecoveryDAL
            this.CreateDALInstance();

            //Call GetMasterRow method of CommissionRecoveryDAL object
            return this.iTransactionDAL.GetMasterRow(primaryKey);
        }

        /// <summary>
        /// Method to call the Save method of the DAL of CommissionRecoveryDAL
        /// </summary>
        /// <param name="masterRow">DataRow Object containign row data to be saved</param>
        /// <returns></returns>
        public bool SaveMaster(DataRow masterRow)
        {
            //Create instance of CommissionRecoveryDAL
            this.CreateDALInstance();

            //Call Save method of CommissionRecoveryDAL object
            return this.iTransactionDAL.SaveMaster(masterRow);
        }

        /// <summary>
        /// Method to perform delete operation on the master table
        /// </summary>
        /// <param name="primaryKey">Key value to be deleted</param>
        /// <returns>true if Delete operation success full</returns>
        public bool DeleteMaster(object primaryKey)
        {
            //Create instance of CommissionRecoveryDAL
            this.CreateDALInstance();

            //Call Delete method of CommissionRecoveryDAL object
            return this.iTransactionDAL.DeleteMaster(primaryKey);
        }

        /// <summary>
        /// Method to call the Save method of the DAL of CommissionRecoveryDAL
        /// </summary>
        /// <param name="masterRow">DataRow Object containign row data to be saved</param>
        /// <returns></returns>
        public bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet)
        {
            //Create instance of CommissionRecoveryDAL
            this.CreateDALInstance();

            //Call Save method of CommissionRecoveryDAL object
            return this.iTransactionDAL.SaveMasterDetails(masterRow, detailsDataSet);
        }



        /// <summary>
        /// property to hold database connections and database specific objects
        /// </summary>
        public DataLib DataLibrary
        {
            set
            {
                this.dataLibrary = value;
            }
            get
            {
                return this.dataLibrary;
            }
        }
        public DataRow GetMasterRow()
        {
            this.CreateDALInstance();
            return this.iTransactionDAL.GetMasterRow(null);
        }
        public DataSet GetMasterDetailData(DBParameters parameters)
        {
            this.CreateDALInstance();
            return this.iTransactionDAL.GetMasterDetailData(parameters);
        }

        /// <summary>
        /// Method to create instance of CommissionRecoveryDAL
        /// </summary>
        private void CreateDALInstance()
        {
            if (this.iTransactionDAL == null)
            {
                // Created once and cached, so all later calls share the same DAL and DataLib.
                this.iTransactionDAL = TransactionDALFactory.GetTransactionDAL(MITransaction.CommissionRecovery, this.dataLibrary);
            }
        }
    }
}
