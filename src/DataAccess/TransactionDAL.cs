using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.MI;
using Bralerio.Shared.DataAccess;
using Npgsql;

namespace Bralerio.AppServices.DataAccess.DAL.VMGold.MI
{
    /// <summary>
    /// Record keeping for one master table with a generated key and, optionally, a detail table
    /// whose rows are stored under the master's key (the schema deletes them with the master).
    /// </summary>
    public class TransactionDAL : ITransactionDAL
    {
        private readonly DataLib dataLibrary;
        private readonly string masterTable;
        private readonly string keyColumn;
        private readonly string detailTable;
        private readonly string detailDataName;

        public TransactionDAL(DataLib dataLibrary, string masterTable, string keyColumn, string detailTable, string detailDataName)
        {
            this.dataLibrary = dataLibrary;
            this.masterTable = masterTable;
            this.keyColumn = keyColumn;
            this.detailTable = detailTable;
            this.detailDataName = detailDataName;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Trim().Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The condition that picks the rows under the key given as @Key.
        /// </summary>
        private string ByKey
        {
            get { return " WHERE " + Quote(this.keyColumn) + " = @Key"; }
        }

        private int Execute(string sql, object key, DBParameters parameters)
        {
            parameters.Add(new DBParameter("@Key", key));
            using (NpgsqlCommand command = this.dataLibrary.CreateCommand(sql + this.ByKey, parameters))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The given key columns (comma-separated) of every master row, ordered by them.
        /// </summary>
        public DataTable GetMasterKeyData(string sortColumn)
        {
            string columns = string.Join(", ", Array.ConvertAll(sortColumn.Split(','), Quote));
            return this.dataLibrary.GetDataTable("SELECT " + columns + " FROM " + Quote(this.masterTable) + " ORDER BY " + columns, null, this.masterTable);
        }

        /// <summary>
        /// The row with that key, or null when there is none; for a null key, a new detached row
        /// shaped like the master table.
        /// </summary>
        public DataRow GetMasterRow(object objID)
        {
            DataTable dataTable = this.dataLibrary.GetDataTable("SELECT * FROM " + Quote(this.masterTable) + this.ByKey,
                new DBParameters { new DBParameter("@Key", objID) }, this.masterTable);
            if (objID == null)
                return dataTable.NewRow();
            return dataTable.Rows.Count > 0 ? dataTable.Rows[0] : null;
        }

        /// <summary>
        /// The master rows that match the parameters (a parameter "@Col" filters column Col) and
        /// the detail rows stored under them.
        /// </summary>
        public DataSet GetMasterDetailData(DBParameters parameters)
        {
            List<string> conditions = new List<string>();
            foreach (DBParameter parameter in parameters)
                conditions.Add(Quote(parameter.Name.TrimStart('@')) + " = " + parameter.Name);
            string masterQuery = "SELECT * FROM " + Quote(this.masterTable) + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "");

            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(this.dataLibrary.GetDataTable(masterQuery, parameters, this.masterTable));
            if (this.detailTable != null)
                dataSet.Tables.Add(this.dataLibrary.GetDataTable("SELECT * FROM " + Quote(this.detailTable) + " WHERE " + Quote(this.keyColumn) + " IN (SELECT "
                    + Quote(this.keyColumn) + " FROM (" + masterQuery + ") AS master)", parameters, this.detailDataName));
            return dataSet;
        }

        /// <summary>
        /// Inserts a row that has no key yet and writes the generated key back into it; updates a
        /// row that has one. True when a row was saved.
        /// </summary>
        public bool SaveMaster(DataRow masterRow)
        {
            if (masterRow[this.keyColumn] == DBNull.Value)
            {
                masterRow[this.keyColumn] = this.Insert(this.masterTable, masterRow, null);
                return true;
            }

            List<string> columns = new List<string>();
            DBParameters parameters = this.ColumnValues(masterRow, columns);
            return this.Execute("UPDATE " + Quote(this.masterTable) + " SET " + string.Join(", ", columns.Select((column, index) => column + " = " + parameters[index].Name)),
                masterRow[this.keyColumn], parameters) > 0;
        }

        /// <summary>
        /// Adds the row's columns other than the key, quoted, to columns, and gives their values as
        /// the parameters @p0, @p1, ... in the same order.
        /// </summary>
        private DBParameters ColumnValues(DataRow dataRow, List<string> columns)
        {
            DBParameters parameters = new DBParameters();
            foreach (DataColumn column in dataRow.Table.Columns)
            {
                if (column.ColumnName == this.keyColumn)
                    continue;
                columns.Add(Quote(column.ColumnName));
                parameters.Add(new DBParameter("@p" + parameters.Count, dataRow[column]));
            }
            return parameters;
        }

        /// <summary>
        /// Inserts the row's columns other than the key; with a master key, stores the row under
        /// it. Gives the key of the inserted row.
        /// </summary>
        private object Insert(string table, DataRow dataRow, object masterKey)
        {
            List<string> columns = new List<string>();
            DBParameters parameters = this.ColumnValues(dataRow, columns);
            if (masterKey != null)
            {
                columns.Add(Quote(this.keyColumn));
                parameters.Add(new DBParameter("@p" + parameters.Count, masterKey));
            }
            using (NpgsqlCommand command = this.dataLibrary.CreateCommand("INSERT INTO " + Quote(table) + " (" + string.Join(", ", columns) + ") VALUES ("
                + string.Join(", ", parameters.ConvertAll(parameter => parameter.Name)) + ") RETURNING " + Quote(this.keyColumn), parameters))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// In one transaction (the DataLib's unit of work where one is open), saves the master and
        /// replaces its stored detail rows with the rows of the set's detail table.
        /// </summary>
        public bool SaveMasterDetails(DataRow masterRow, DataSet detailsDataSet)
        {
            bool ownTransaction = this.dataLibrary.Transaction == null;
            object keyBefore = masterRow[this.keyColumn];
            if (ownTransaction)
                this.dataLibrary.BeginTransaction();
            try
            {
                bool saved = this.SaveMaster(masterRow);
                if (this.detailTable != null && detailsDataSet != null && detailsDataSet.Tables.Contains(this.detailDataName))
                {
                    object masterKey = masterRow[this.keyColumn];
                    this.Execute("DELETE FROM " + Quote(this.detailTable), masterKey, new DBParameters());
                    foreach (DataRow detailRow in detailsDataSet.Tables[this.detailDataName].Rows)
                        if (detailRow.RowState != DataRowState.Deleted)
                            this.Insert(this.detailTable, detailRow, masterKey);
                }
                if (ownTransaction)
                    this.dataLibrary.CommitTransaction();
                return saved;
            }
            catch
            {
                if (ownTransaction)
                {
                    this.dataLibrary.RollbackTransaction();
                    // The insert was undone, so the row must not keep the key it was given.
                    masterRow[this.keyColumn] = keyBefore;
                }
                throw;
            }
        }

        /// <summary>
        /// Deletes the master row and, through the schema, its detail rows. True when a row was
        /// deleted.
        /// </summary>
        public bool DeleteMaster(object objID)
        {
            return this.Execute("DELETE FROM " + Quote(this.masterTable), objID, new DBParameters()) > 0;
        }
    }
}
