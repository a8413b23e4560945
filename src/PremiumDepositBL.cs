/*
 * Business logic for premium deposit transactions. Each data method lazily gets a transaction
 * data-access object from the factory, keyed by MITransaction.PremiumDeposit and the injected
 * DataLib, and forwards the call to it. Set DataLibrary before the first data call, because the
 * data-access object is built once with whatever library is held then and reused afterwards.
 * Application exceptions are rethrown, and any other exception is wrapped in one with a message
 * and the original as inner exception. ValidatePremium uses a separate product-info data-access
 * object and turns an existing, not dishonoured deposit entry into a warning exception.
 */
using System;
using System.Data;
using System.Configuration;
using Bralerio.AppServices.Exception;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.MI;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MI;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
	/// <summary>
	/// Summary description for PremiumDepositBL.
	/// </summary>
	public class PremiumDepositBL
	{
		#region Class Variables

		/// <summary>
		/// Built on first use by CreateDALInstance and kept for the lifetime of this object.
		/// </summary>
		private ITransactionDAL  iTransactionDAL = null;
		private DataLib          dataLibrary = null;
		/// <summary>
		/// Template row cached by the parameterless GetMasterRow; later rows are made from its
		/// table.
		/// </summary>
		private DataRow          dataRow = null;				 
		private string applicationName = null;
		#endregion

		#region Constructor

		public PremiumDepositBL()
		{
			this.applicationName = ConfigurationManager.AppSettings["AppName"];
		}
				
		#endregion

		#region Property methods area

		/// <summary>
		/// The property to be injected when using Unit of work
		/// </summary>
		public DataLib DataLibrary
		{
			get
			{
				return this.dataLibrary;
			}
			set
			{
				this.dataLibrary = value;
			}
		}

		#endregion

		#region Private methods area
		
		/// <summary>
		/// Create an instance of the data access layer for the transaction
		/// </summary>
		private void CreateDALInstance()
		{
			// Only the first call builds the data-access object, so assigning DataLibrary after
			// any data call does not reach the existing instance.
			if(this.iTransactionDAL == null)
			{
				this.iTransactionDAL = TransactionDALFactory.GetTransactionDAL(MITransaction.PremiumDeposit,this.dataLibrary);
			}
		}
		
		#endregion

		#region Functions Area

		/// <summary>
		/// GetMasterKeyData
		/// </summary>
		/// <returns></returns>
		public DataTable GetMasterKeyData(string sortColumn)
		{
			try
			{
				this.CreateDALInstance();
				return iTransactionDAL.GetMasterKeyData(sortColumn);
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				// Wrapping any non-application exception means callers need to catch only the
				// application exception type; the original stays available as the inner exception.
				throw new  Bralerio.AppServices.Exception.Exception("SYSTEMs EXCEPTION occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.GetMasterKeyData() "+exs.Message,exs);
			}			
		}
		
		/// <summary>
		/// GetMasterRow
		/// </summary>
		/// <param name="objID"></param>
		/// <returns></returns>
		public DataRow GetMasterRow(object objID)
		{	
			try
			{
				this.CreateDALInstance();
				return iTransactionDAL.GetMasterRow(objID);
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				throw new  Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.GetMasterRow() "+exs.Message,exs);
			}			
		}
		

		/// <summary>
		/// GetMasterDetailData for PremiumDepositBL
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataSet GetMasterDetailData(DBParameters parameters)
		{
			try
			{
				this.CreateDALInstance();
				return iTransactionDAL.GetMasterDetailData(parameters);	
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				throw new  Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.GetMasterDetailData() "+exs.Message,exs);
			}			
		}

		/// <summary>
		/// GetMasterRow
		/// </summary>
		/// <returns></returns>
		public DataRow GetMasterRow()
		{
			try
			{
				if(this.dataRow == null)
				{
					this.CreateDALInstance();
					// On the first call, the row the DAL returns for a null ID becomes the cached
					// template and is returned.
					this.dataRow = iTransactionDAL.GetMasterRow(null);
				}
				else
				{
					// Later calls make no DAL call: NewRow gives an empty row with the cached
					// table's columns, not yet added to that table, and the field is replaced by
					// this new row each time.
					dataRow = dataRow.Table.NewRow();
				}	
				return dataRow;
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				throw new  Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.GetMasterRow() "+exs.Message,exs);
			}			
		}

		/// <summary>
		/// DeleteMaster
		/// </summary>
		/// <param name="objID"></param>
		/// <returns></returns>
		public bool DeleteMaster(object objID)
		{
			try
			{
				this.CreateDALInstance();
				return this.iTransactionDAL.DeleteMaster(objID);
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				throw new  Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.DeleteMaster() "+exs.Message,exs);
			}			
		}

		/// <summary>
		/// SaveMaster()
		/// </summary>
		/// <param name="saveDataRow"></param>
		/// <returns></returns>
		public bool SaveMaster(DataRow saveDataRow)
		{
			try
			{
				this.CreateDALInstance();
				return this.iTransactionDAL.SaveMaster(saveDataRow);			
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				throw new  Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.SaveMaster() "+exs.Message,exs);
			}						
		}	
	   
		/// <summary>
		/// SaveMasterDetails
		/// </summary>
		/// <param name="masterRow"></param>
		/// <param name="detailsDataSet"></param>
		/// <returns></returns>
		public bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet)
		{
			// The initial true is never returned on failure, since every exception leaves the
			// method; on success the DAL's result replaces it.
			bool result = true;

			try
			{
				this.CreateDALInstance();
				result = this.iTransactionDAL.SaveMasterDetails(masterRow,detailsDataSet);
				
			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				throw exem;
			}
			catch(System.Exception exs)
			{
				throw new Bralerio.AppServices.Exception.Exception("SYSTEM exception occured in Bralerio.AppServices.BusinessLogic.VMGold.MI.TransactionBL.SaveMasterDetails() "+exs.Message,exs);
			}
			return result;
		}
	

		/// <summary>
		/// ValidatePremium()
		/// </summary>
		/// <param name="premiumData"></param>
		/// <returns></returns>
		public bool ValidatePremium(DataRow premiumData)
		{
			int isPremDepoEntryExist = 0;
			try
			{
				string  errStr = "";
				// The existence check uses a product-info DAL built from the same DataLib, not the
				// transaction DAL.
				CommonLibDALFactory commonLibDALFactory = new CommonLibDALFactory(dataLibrary);
				IProductInfoDAL productInfoDAL = commonLibDALFactory.GetProductInfoDAL();
				ErrorCollection errorCollection  = new ErrorCollection();
				// A positive value means a deposit entry already exists; the same number is later
				// stored as the warning's ErrorSource.
				isPremDepoEntryExist = productInfoDAL.IsPremDepoEntryExist(premiumData);
				
		
			    // No entry returns true, and an existing entry with Dishonoured true also returns
			    // true. For example, a result of 2 with Dishonoured false falls through to the
			    // warning with ErrorSource "2". A DBNull Dishonoured makes Convert.ToBoolean throw
			    // InvalidCastException.
			    if (isPremDepoEntryExist>0 )
				{
					if(!Convert.ToBoolean( premiumData["Dishonoured"] ))
					{
						errStr =  "Do you want to Dishonour the premium deposit.\n";
						errStr +=  "already done for this date?";
					}
					else
					{
						return true;
					}
				}							
				else
				{
					return true;
				}
				
			// Reached only when an entry exists and the row is not dishonoured. The prompt is
			// raised as a Warning exception carrying the collection, so this method never returns
			// false.
			Error error = new Error();
				error.ErrorType   = Bralerio.AppServices.Exception.ErrorTypes.Warning;
				error.ErrorSource = isPremDepoEntryExist.ToString();
				error.ErrorMessage = errStr;
				errorCollection.Add(error);
				throw new Bralerio.AppServices.Exception.Exception(errorCollection);

			}
			catch(Bralerio.AppServices.Exception.Exception exem)
			{
				// Only application exceptions are caught here, so other exceptions, such as the
				// InvalidCastException above, propagate unwrapped, unlike the other methods.
				throw exem;
			}		
		}

		#endregion

	}
}
