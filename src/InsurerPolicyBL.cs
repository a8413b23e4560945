using System;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using System.Data;
using Bralerio.AppServices.IBridge.VMGold.MI;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MI;
using Bralerio.AppServices.BridgeFactory.VMGold.MI;
using Bralerio.Shared.VMGold.MI;
using Bralerio.AppServices.BridgeFactory.VMGold.MI.CommonLib;
using Bralerio.AppServices.BridgeFactory.VMGold.MI.LookUp;
using Bralerio.AppServices.IBridge.VMGold.MI.CommonLib;
using Bralerio.AppServices.IBridge.VMGold.MI.LookUp;
using Bralerio.AppServices.Exception;
using System.Configuration;


namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
    /// <summary>
    /// Business Logic methods concerning InsurerPolicyBL
    /// </summary>
    public class InsurerPolicyBL
    {
        /// <summary>
        /// Calculator and lookup bridges supply the derived policy dates and the premium-due lookup
        /// used in validation.
        /// </summary>
        ITransactionDAL iTransactionDAL = null;
        ICalculatorBridge iCalculatorBridge = null;
        ILookUpBridge iLookUpBridge = null;
        CommonLibDALFactory commonLibDALFactory = null;
        CommonLibBridgeFactory commonLibBridgeFactory = null;
        LookUpBridgeFactory lookUpBridgeFactory = null;
        DataLib dataLibrary = null;
        DataRow dataRow = null;
        private string applicationName = "";

        /// <summary>
        /// The calculator bridge is created here, before DataLibrary can be assigned, so it gets
        /// whatever dataLibrary holds at construction.
        /// </summary>
        public InsurerPolicyBL()
        {
            commonLibBridgeFactory = new CommonLibBridgeFactory(this.dataLibrary);
            this.iCalculatorBridge = commonLibBridgeFactory.GetCalculatorBridge();
            // Validatepolicy checks anything only when this setting equals "MI".
            this.applicationName = ConfigurationManager.AppSettings["AppName"];
        }

        /// <summary>
        /// to hold database connections and database specific objects
        /// </summary>
        public DataLib DataLibrary
        {
            set { dataLibrary = value; }
            get { return dataLibrary; }
        }

        private void CreateDALInstance()
        {
            // Created once per instance from the DataLib current at first use.
            if (this.iTransactionDAL == null)
                this.iTransactionDAL = TransactionDALFactory.GetTransactionDAL(MITransaction.InsurerPolicy, this.dataLibrary);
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
                throw ex; //Throw exceptions from other layer
            }
            catch (System.Exception sysExe)
            {
                //Throw exception in case of other errors
                throw new Exception.Exception("SYSTEMs EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.GetMasterKeyData() " + sysExe.Message, sysExe);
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
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.GetMasterRow() " + sysExe.Message, sysExe);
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
                // The first call gets a blank row from the DAL by passing a null key. Later calls
                // create a detached NewRow from the same table, so each new policy starts from
                // column defaults.
                if (this.dataRow == null)
                {
                    this.CreateDALInstance();
                    this.dataRow = this.iTransactionDAL.GetMasterRow(null);
                }
                else
                {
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
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.GetMasterRow() " + sysExe.Message, sysExe);
            }
        }

        /// <summary>
        /// Method to get Master and Details data and return it as a DataSet
        /// </summary>
        /// <param name="parameters">DBParameters containing the parameters to pass to the method that gets the set of data as parameters</param>
        /// <returns></returns>
        public DataSet GetMasterDetailData(DBParameters parameters)
        {
            try
            {
                //Create instance of the transaction DAL
                this.CreateDALInstance();

                //Call GetMasterDetailData method of the transaction DAL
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
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.GetMasterDetailData() " + sysExe.Message, sysExe);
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
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.DeleteMaster() " + sysExe.Message, sysExe);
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
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.SaveMaster() " + sysExe.Message, sysExe);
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
            bool success = false;
            try
            {
                this.CreateDALInstance();

                // The derived dates are written into the master row before the DAL save, so they
                // are stored with it. Term and PremTerm must fit in a short. A larger value throws
                // OverflowException, which is wrapped as a system exception below.
                DateTime dtPremEnd = this.iCalculatorBridge.GetPremEndDate(Convert.ToDateTime(masterRow["CommDate"]),
                                     Convert.ToInt16(masterRow["PremTerm"]));

                masterRow["PremEndDate"] = dtPremEnd;

                DateTime dtmaturity = this.iCalculatorBridge.GetMaturityDate(Convert.ToDateTime(masterRow["CommDate"]),
                                    Convert.ToInt16(masterRow["Term"]));

                masterRow["MatuDate"] = dtmaturity;

                // The premium-month text depends on both the commencement date and the payment
                // mode. Changing either one means this value must be worked out again.
                masterRow["PremMont"] = this.iCalculatorBridge.GetPremMonthString(Convert.ToDateTime(masterRow["CommDate"]), Convert.ToString(masterRow["PaymMode"]));

                success = this.iTransactionDAL.SaveMasterDetails(masterRow, detailsDataSet);
            }
            catch (Bralerio.AppServices.Exception.Exception dacompExcep)
            {
                //Just re throw exception as this is going to be catched in User Interface.
                throw dacompExcep;
            }
            catch (System.Exception sysExe)
            {
                //System exception consolidate it to system exception so that it will consistent
                throw new Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.SaveMaster() " + sysExe.Message, sysExe);
            }
            return success;
        }

        //to validate the product
        public bool Validatepolicy(DataRow dr, int Age)
        {
            bool success = false;
            string message = "";
            string source = "";
            int min = 0;
            int max = 0;
            try
            {
                //Instantiate the DAL Factory and get the ProductData DAL
                this.commonLibDALFactory = new CommonLibDALFactory(this.DataLibrary);

                // Apart from this, failures are reported by throwing an exception, not by
                // returning false.
                if (this.applicationName == "MI")
                {
                    IProductInfoDAL productDAL = this.commonLibDALFactory.GetProductInfoDAL();
                    Bralerio.AppServices.Exception.ErrorCollection errorCollection = new ErrorCollection();

                    //Checking the Term of the Policy   
                    success = productDAL.ValidProdTerm(Convert.ToInt32(dr["ProdID"].ToString()), Convert.ToInt16(dr["Term"].ToString()), ref min, ref max);
                    if (!success)
                    {
                        // A max of 0 from the product means there is no upper limit, so only the
                        // minimum is shown.
                        if (max == 0)
                        {
                            message = message + "Term should be greater than " + min + ".\n";
                        }
                        else
                        {
                            message = message + "Term should be between " + min + " And " + max + ".\n";
                        }
                        // source names the field of the first failed check, so the UI can focus
                        // it. Later checks only fill it when it is still empty.
                        source = "Term";
                    }

                    //Check Term == PremTerm of the Policy
                    success = productDAL.ValidPremTerm(Convert.ToInt32(dr["ProdID"].ToString()), Convert.ToInt16(dr["Term"].ToString()), Convert.ToInt16(dr["PremTerm"].ToString()));
                    if (!success)
                    {
                        message = message + "Premium Paying Term should be same as Term. \n";
                        if (source == "")
                        {
                            source = "PremTerm";
                        }
                    }

                    // Checking the age
                    success = productDAL.ValidProdAge(Convert.ToInt32(dr["ProdID"].ToString()), Age, ref min, ref max);
                    if (!success)
                    {
                        if (max == 0)
                        {
                            message = message + "Life Assured's Age should be greater than " + min + ".\n";
                        }
                        else
                        {
                            message = message + "Life Assured's Age should between " + min + " And " + max + ".\n";
                        }
                        if (source == "")
                        {
                            source = "Age";
                        }
                    }

                    //validating the Premium ceasing age and Age

                    success = productDAL.ValidPremCeasingAge(Convert.ToInt32(dr["ProdID"].ToString()), Age, Convert.ToInt16(dr["Term"].ToString()), ref min);
                    if (!success)
                    {
                        // For example, with Age 50 and Term 20 against a ceasing age of 65, the
                        // policy would run to 70, so this check fails.
                        message = message + "This Plan is not available for Age " + Age + " and Term " + Convert.ToInt16(dr["Term"].ToString()) + ",since it exceeds the \n Premium Ceasing Age (" + min + ").\n";
                        if (source == "")
                        {
                            source = "Age";
                        }
                    }

                    //validating the sum assured
                    double minSumAssu = 0;
                    double maxSumAssu = 0;
                    success = productDAL.ValidProdSum(Convert.ToInt32(dr["ProdID"].ToString()), Convert.ToDouble(dr["SumAssu"].ToString()), ref minSumAssu, ref maxSumAssu);
                    if (!success)
                        {
                            if (maxSumAssu == 0)
                            {
                                message = message + "Sum Assured should be greater than " + minSumAssu + ".\n";
                            }
                            else
                            {
                                message = message + "Sum Assured should be between " + minSumAssu + " And " + maxSumAssu + ".\n";
                            }

                            if (source == "")
                            {
                                source = "Sum";
                            }
                        }

                    //validating Prem Mode
                    success = productDAL.ValidPremMode(Convert.ToInt32(dr["ProdID"]), Convert.ToString(dr["PaymMode"]));
                    if (!success)
                    {
                        // An unrecognised mode code maps to an empty string, and the message then
                        // starts with " mode is not allowed".
                        string modestr = GetModeString(Convert.ToString(dr["PaymMode"]));
                        message = message + modestr + " mode is not allowed for this product.\n";
                        if (source == "")
                        {
                            source = "PremMode";
                        }
                    }

                    //validating the prem 
                    double minPrem = 0;
                    double maxPrem = 0;
                    success = productDAL.ValidProdPrem(Convert.ToInt32(dr["ProdID"].ToString()), Convert.ToDouble(dr["BasiPrem"].ToString()), dr["PaymMode"].ToString(), ref minPrem, ref maxPrem);
                    if (!success)
                    {
                        if (maxPrem == 0)
                        {
                            message = message + "Premium should be greater than " + minPrem + ".\n";
                        }
                        else
                        {
                            message = message + "Premium should be between " + minPrem + " And " + maxPrem + ".\n";
                        }

                        if (source == "")
                        {
                            source = "Premium";
                        }
                    }
                
                    // validating the whether the product is discontinued or not
                    success = productDAL.IsProductInForce(Convert.ToInt32(dr["ProdID"].ToString()), Convert.ToDateTime(dr["CommDate"].ToString()));
                    // Discontinuation is judged as of the commencement date, not the current date.
                    // It does not set source.
                    if (!success)
                    {
                        message = message + "This product is discontinued .\n";
                    }
                                                                   
                    // All failures are raised as a single Medium-severity validation error ending
                    // in a question. The UI can then let the user confirm and save anyway.
                    if (message != "")
                    {
                        message = message + "Do you want to continue?";
                        Bralerio.AppServices.Exception.Error error = new Bralerio.AppServices.Exception.Error();
                        error.ErrorType = ErrorTypes.ValidationError;
                        error.ErrorSeverity = SeverityTypes.Medium;
                        error.ErrorMessage = message;
                        error.ErrorSource = source;
                        // Add the exception to the ErrorCollection
                        errorCollection.Add(error);
                        throw new Bralerio.AppServices.Exception.Exception(errorCollection);
                    }

                    success = true;
                }
            }
            catch (Bralerio.AppServices.Exception.Exception ex)
            {
                throw ex;
            }
            return success;


        }

        /// <summary>
        /// Turns a payment-mode code into its display label for messages. Codes outside Y/H/Q/M/S
        /// give "".
        /// </summary>
        private string GetModeString(string paymMode)
        {
            string modestr = "";
            switch (paymMode)
            {
                case "Y": modestr = "Yearly"; break;
                case "H": modestr = "Half Yearly"; break;
                case "Q": modestr = "Quarterly"; break;
                case "M": modestr = "Monthly"; break;
                case "S": modestr = "Single"; break;
            }
            return modestr;
        }

        /// <summary>
        /// Ensures a premium schedule agrees with the master before save. It uses the schedule in
        /// the detail set if there is one, and otherwise the schedule already stored for the
        /// policy. Any mismatch is thrown as an application exception.
        /// </summary>
        public void ValidatePremiumSchedule(System.Data.DataRow masterRow, System.Data.DataSet detailDataset)
        {
            try
            {
                Bralerio.AppServices.Exception.ErrorCollection errorCollection = new ErrorCollection();

                // No schedule table in the detail set: look up the stored due rows for this
                // PoliKey instead.
                if (!detailDataset.Tables.Contains("PremiumScheduleData")
                                || detailDataset.Tables["PremiumScheduleData"] == null)
                {
                    this.lookUpBridgeFactory = new LookUpBridgeFactory();
                    this.iLookUpBridge = lookUpBridgeFactory.GetLookUpBridge(this.dataLibrary);

                    DBParameters parameters = new DBParameters();
                    DBParameter parameter = new DBParameter("@PoliKey", masterRow["PoliKey"]);
                    parameters.Add(parameter);
                    
                    DataTable dataTable = null;

                    dataTable = this.iLookUpBridge.LookUpData(MILookUpType.InsurerPolicyDue, parameters);

                    if (dataTable == null || dataTable.Rows.Count <= 0)
                    {
                        errorCollection.Add(new Bralerio.AppServices.Exception.Error(
                            ErrorTypes.ValidationError, SeverityTypes.Medium, 0, "PremSchedule", "Please verify the Premium Schedule before Saving data."));
                    }
                    else
                    {
                        // The master's DueDate is matched as a string inside a Select filter. The
                        // row's ToString format therefore has to be one the DataTable filter
                        // parses as a date.
                        if (dataTable.Select("DueDate = '" + masterRow["DueDate"].ToString() + "'").Length <= 0)
                            errorCollection.Add(new Bralerio.AppServices.Exception.Error(
                                ErrorTypes.ValidationError, SeverityTypes.Medium, 0, "PremSchedule", "Please verify the Premium Schedule before Saving data."));
                    }
                }
                else
                {
                    foreach (DataRow dr in detailDataset.Tables["PremiumScheduleData"].Rows)
                    {
                        // Every schedule row must use the master's payment mode. The loop stops at
                        // the first mismatch, so at most one error is added from it.
                        if (Convert.ToString(masterRow["PaymMode"]) != Convert.ToString(dr["PaymMode"]))
                        {
                            errorCollection.Add(new Bralerio.AppServices.Exception.Error(
                                ErrorTypes.ValidationError, SeverityTypes.Medium, 0, "PremSchedule", "Please verify the Premium Schedule before Saving data."));
                            break;
                        }
                    }

                    // The due-date check still runs after a mode mismatch. The same message can
                    // therefore appear twice in the collection.
                    if (detailDataset.Tables["PremiumScheduleData"].Select("DueDate = '" + masterRow["DueDate"].ToString() + "'").Length <= 0)
                        errorCollection.Add(new Bralerio.AppServices.Exception.Error(
                            ErrorTypes.ValidationError, SeverityTypes.Medium, 0, "PremSchedule", "Please verify the Premium Schedule before Saving data."));
                }

                if (errorCollection.Count > 0)
                    throw new Exception.Exception(errorCollection);
            }
            catch (Bralerio.AppServices.Exception.Exception appExc)
            {
                throw appExc; //Throw exceptions from other layer
            }
            catch (System.Exception sysExe)
            {
                //Throw exception in case of other errors
                throw new Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.InsurerPolicyBL.ValidatePremiumSchedule() " + sysExe.Message, sysExe);
            }
        }
    }
}
