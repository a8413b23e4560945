using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Npgsql;

namespace Bralerio.Shared.DataAccess
{
    /// <summary>
    /// One connection to the database and, while a unit of work is open, its transaction. Every
    /// command made by CreateCommand runs on that connection and in that transaction.
    /// </summary>
    public class DataLib
    {
        private readonly NpgsqlConnection connection;
        private NpgsqlTransaction transaction = null;

        /// <summary>
        /// Connects to the database named by the ConnectionString setting.
        /// </summary>
        public DataLib()
            : this(ConfigurationManager.AppSettings["ConnectionString"])
        {
        }

        public DataLib(string connectionString)
        {
            this.connection = new NpgsqlConnection(connectionString);
        }

        /// <summary>
        /// The connection, opened on first use.
        /// </summary>
        public NpgsqlConnection Connection
        {
            get
            {
                if (this.connection.State != ConnectionState.Open)
                    this.connection.Open();
                return this.connection;
            }
        }

        /// <summary>
        /// The open unit of work's transaction, or null when none is open.
        /// </summary>
        public NpgsqlTransaction Transaction
        {
            get { return this.transaction; }
        }

        public void BeginTransaction()
        {
            this.transaction = this.Connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            this.transaction.Commit();
            this.transaction = null;
        }

        public void RollbackTransaction()
        {
            this.transaction.Rollback();
            this.transaction = null;
        }

        /// <summary>
        /// A command for the SQL, with the parameters under their names (such as "@PoliKey").
        /// </summary>
        public NpgsqlCommand CreateCommand(string sql, DBParameters parameters)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, this.Connection, this.transaction);
            if (parameters != null)
                foreach (DBParameter parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// The rows that the query returns, in a table of that name.
        /// </summary>
        public DataTable GetDataTable(string sql, DBParameters parameters, string tableName)
        {
            DataTable dataTable = new DataTable(tableName);
            using (NpgsqlCommand command = this.CreateCommand(sql, parameters))
                new NpgsqlDataAdapter(command).Fill(dataTable);
            return dataTable;
        }
    }

    /// <summary>
    /// The parameters of one query.
    /// </summary>
    public class DBParameters : List<DBParameter>
    {
    }

    /// <summary>
    /// One named query parameter, such as "@PoliKey".
    /// </summary>
    public class DBParameter
    {
        public DBParameter(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
