using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using System.Data;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MI;
using Bralerio.Shared.VMGold.MI;
using Bralerio.AppServices.BridgeFactory.VMGold.MI.CommonLib;
using Bralerio.AppServices.IBridge.VMGold.MI.CommonLib;
using Bralerio.AppServices.BridgeFactory.VMGold.MI.LookUp;
using Bralerio.AppServices.IBridge.VMGold.MI.LookUp;
using Bralerio.AppServices.Exception;
using System.Configuration;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
    /// <summary>
    /// Business layer for commission receipts. Each call passes through to the transaction DAL
    /// chosen for MITransaction.CommissionReceipts, and all errors reach the caller as the
    /// application's own exception type.
    /// </summary>
    public class CommissionReceiptsBL
    {
        ITransactionDAL iTransactionDAL = null;
        DataLib dataLibrary = null;
        DataRow dataRow = null;
        string applicationName = null;

        public CommissionReceiptsBL()
        {
            // Read once here. The class keeps the value but does not act on it.
            this.applicationName = ConfigurationManager.AppSettings["AppName"];
        }

        /// <summary>
        /// to hold database connections and database specific objects
        /// </summary>
        public DataLib DataLibrary
        {
            // Set this before the first data call. The DAL is built from this value on first use
            // and is kept afterwards, so a later assignment does not reach it.
            set { dataLibrary = value; }
            get { return dataLibrary; }
        }

        /// <summary>
        /// Builds the DAL lazily, at most once per instance, so every method shares one DAL and one
        /// DataLib.
        /// </summary>
        private void CreateDALInstance()
        {
            if (this.iTransactionDAL == null)
                this.iTransactionDAL = TransactionDALFactory.GetTransactionDAL(MITransaction.CommissionReceipts, this.dataLibrary);
        }

        /// <summary>
        /// Method to get Primary Key fields of the master table
        /// </summary>
        /// <param name="sortColumn">Primary Key fields of the master table separated by comma</param>
        /// <returns></returns>      
        public DataTable GetMasterKeyData(string sortColumn)
        {
            try
            {
                //Create instance of the transaction DAL
                this.CreateDALInstance();

                //Call GetMasterKeyData method of the transaction DAL
                return this.iTransactionDAL.GetMasterKeyData(sortColumn);
            }
            catch (Exception.Exception ex)
            {
                // Application exceptions already carry their error collection and are passed up
                // unchanged. Only other exceptions are wrapped below.
                throw ex; //Throw exceptions from other layer
            }
            catch (System.Exception sysExe)
            {
                //Throw exception in case of other errors
                throw new Exception.Exception("SYSTEMs EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.GetMasterKeyData() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        ///  Method to get GetMasterRow Data BY objID
        /// </summary>
        /// <param name="objID">DataRow ID </param>
        /// <returns>DataRow</returns>
        public DataRow GetMasterRow(object objID)
        {
            try
            {
                this.CreateDALInstance();
               
                // The DAL handles a null key too. The parameterless overload uses that call to get
                // an empty row.
                return this.iTransactionDAL.GetMasterRow(objID);
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.GetMasterRow() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        /// Loads the master row with its detail tables as one DataSet, using the given parameters
        /// as the filter.
        /// </summary>
        public DataSet GetMasterDetailData(DBParameters parameters)
        {
            try
            {
                this.CreateDALInstance();

                return this.iTransactionDAL.GetMasterDetailData(parameters);
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.GetMasterRow() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        /// Method to get MasterRow Data 
        /// </summary>       
        /// <returns>DataRow</returns>
        public DataRow GetMasterRow()
        {
            try
            {
                // The first call asks the DAL for a blank row shaped like the master table. Later
                // calls reuse that row's table, which saves a database trip for each new record.
                if (this.dataRow == null)
                {
                    this.CreateDALInstance();
                    this.dataRow = this.iTransactionDAL.GetMasterRow(null);
                }
                else
                {
                    // NewRow gives a detached row with the table's defaults. It is not added to
                    // the table, so the caller decides whether it is saved.
                    this.dataRow = this.dataRow.Table.NewRow();
                }
                return this.dataRow;
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.GetMasterRow() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        /// Method to call the delete method of the DAL
        /// </summary>
        /// <returns>bool</returns>
        public bool DeleteMaster(object objID)
        {
            try
            {
                this.CreateDALInstance();

                // The returned bool is the DAL's result. A false return is not turned into an
                // exception here.
                return this.iTransactionDAL.DeleteMaster(objID);
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.DeleteMaster() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        /// Method to call the Save method of the DAL
        /// </summary>
        /// <param name="saveDataRow">DataRow Object containign row data to be saved</param>
        /// <returns>bool</returns>
        public bool SaveMaster(DataRow saveDataRow)
        {
            try
            {
                this.CreateDALInstance();

                return this.iTransactionDAL.SaveMaster(saveDataRow);
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.SaveMaster() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        /// Method to call the Save method of the DAL
        /// </summary>
        /// <param name="masterRow">DataRow Object containign row data to be saved</param>
        /// <param name="detailsDataSet">DataSet containing the detail data to be saved</param>
        /// <returns>bool</returns>
        public bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet)
        {
            try
            {
                this.CreateDALInstance();

                // Master and detail rows are handed over together so the DAL can save them as one
                // unit.
                return this.iTransactionDAL.SaveMasterDetails(masterRow, detailsDataSet);
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.CommissionReceiptsBL.SaveMasterDetails() " + sysExe.Message, sysExe);
            }
        }
    }
}
