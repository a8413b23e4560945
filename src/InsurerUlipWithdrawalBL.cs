using System.Data;		
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MI;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.AppServices.DataAccess.DALFactory.VMGold.MI;

namespace Bralerio.AppServices.BusinessLogic.VMGold.MI
{
	/// <summary>
	/// Summary description for InsurerUlipWithdrawalBL.
	/// </summary>
	public class InsurerUlipWithdrawalBL
	{
		#region Class Variables

		/// <summary>
		/// The data access object is created on first use and then kept for the life of this
		/// business object.
		/// </summary>
		private ITransactionDAL  iTransactionDAL = null;
		private DataLib          dataLibrary = null;
		private DataRow          dataRow = null;				 

		#endregion

		#region Constructor

		public InsurerUlipWithdrawalBL()
		{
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
				// Set this before the first data call. The data access object is built with
				// whatever library is held at that moment, and a later change is not passed on to
				// it.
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
			// Only the first call builds the data access object. Later calls reuse it even if
			// DataLibrary has been changed since.
			if(this.iTransactionDAL == null)
			{
				// The transaction kind selects the insurer unit-linked withdrawal implementation
				// from the factory.
				this.iTransactionDAL = TransactionDALFactory.GetTransactionDAL(MITransaction.InsurerUlipWithdrawal,this.dataLibrary);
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
			this.CreateDALInstance();
			return iTransactionDAL.GetMasterKeyData(sortColumn);
		}
		
		/// <summary>
		/// GetMasterRow
		/// </summary>
		/// <param name="objID"></param>
		/// <returns></returns>
		public DataRow GetMasterRow(object objID)
		{
			if(this.dataRow == null)
			{
				this.CreateDALInstance();
				return iTransactionDAL.GetMasterRow(objID);
			}
			else
			{
				dataRow = dataRow.Table.NewRow();
			}	
			return dataRow;
		}
		

		/// <summary>
		/// GetMasterDetailData
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public DataSet GetMasterDetailData(DBParameters parameters)
		{
			this.CreateDALInstance();
			return iTransactionDAL.GetMasterDetailData(parameters);	
		}

		/// <summary>
		/// SaveMasterDetails
		/// </summary>
		/// <param name="masterRow"></param>
		/// <param name="detailsDataSet"></param>
		/// <returns></returns>
		public bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet)
		{
			this.CreateDALInstance();
			// The result comes straight from the data layer, with no checks or wrapping added
			// here.
			return iTransactionDAL.SaveMasterDetails(masterRow,detailsDataSet);			
		}

		/// <summary>
		/// SaveMaster()
		/// </summary>
		/// <param name="dataRow"></param>
		/// <returns></returns>
		public bool SaveMaster(DataRow dataRow)
		{
			this.CreateDALInstance();
			return iTransactionDAL.SaveMaster(dataRow);			
		}	

		/// <summary>
		/// DeleteMaster
		/// </summary>
		/// <param name="tranId"></param>
		/// <returns></returns>
		public bool DeleteMaster(object tranId)
		{
			this.CreateDALInstance();
			return this.iTransactionDAL.DeleteMaster(tranId);
		}
		#endregion
		
	}//class ends
}
