using System;
using System.Data;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.MI
{
    /// <summary>
    /// Record keeping for one transaction: its master table and, where it has one, its detail table.
    /// </summary>
    public interface ITransactionDAL
    {
        DataTable GetMasterKeyData(string sortColumn);

        DataRow GetMasterRow(object objID);

        DataSet GetMasterDetailData(DBParameters parameters);

        bool SaveMaster(DataRow masterRow);

        bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet);

        bool DeleteMaster(object objID);
    }

    /// <summary>
    /// The product rules that a policy is checked against, and the duplicate-deposit count.
    /// </summary>
    public interface IProductInfoDAL
    {
        bool ValidProdTerm(int prodID, short term, ref int min, ref int max);

        bool ValidPremTerm(int prodID, short term, short premTerm);

        bool ValidProdAge(int prodID, int age, ref int min, ref int max);

        bool ValidPremCeasingAge(int prodID, int age, short term, ref int ceasingAge);

        bool ValidProdSum(int prodID, double sum, ref double min, ref double max);

        bool ValidPremMode(int prodID, string paymMode);

        bool ValidProdPrem(int prodID, double premium, string paymMode, ref double min, ref double max);

        bool IsProductInForce(int prodID, DateTime commDate);

        int IsPremDepoEntryExist(DataRow depositRow);
    }
}
