/*
 * Supplies SQL Server objects through SqlClient for the shared base dialect, creating each
 * interface as its SqlClient type. Transactions first open a closed connection. Commands bind to a
 * transaction's connection when one is given. The key of a saved row is read back from a command
 * parameter.
 */
using System.Data;
using System.Data.SqlClient;
using PersistentObject.Common;

namespace PersistentObject.SqlServer2012
{
    public class SqlServer2012Dialect : BaseDialect
    {
        private static int BASE_PAGE_INDEX = 0;

        public SqlServer2012Dialect(SchemaConfig config = null)
            : base(config)
        {
        }

        public override IDbConnection CreateConnection(string connectionString)
        {
            var connection = new SqlConnection(connectionString);
            return connection;
        }

        public override IDbTransaction CreateTransaction(IDbConnection connection)
        {
            var sqlConnection = connection as SqlConnection;
            // BeginTransaction needs an open connection, so a closed one is opened first.
            if (sqlConnection != null && sqlConnection.State == ConnectionState.Closed)
            {
                sqlConnection.Open();
            }
            return sqlConnection.BeginTransaction();
        }

        public override IDbCommand CreateCommand(IDbTransaction transaction, string sql)
        {
            var sqlConnection = transaction != null ? transaction.Connection as SqlConnection : null;
            var sqlTransaction = transaction as SqlTransaction;

            // With no transaction, sqlConnection is null here, so the command has no connection
            // until one is assigned.
            if (transaction == null)
            {
                return new SqlCommand(sql, sqlConnection);
            }
            else
            {
                return new SqlCommand(sql, sqlConnection, sqlTransaction);
            }
        }

        public override IDbCommand CreateCommand(IDbConnection connection, string sql)
        {
            var sqlConnection = connection as SqlConnection;
            return new SqlCommand(sql, sqlConnection);
        }

        public override IDbDataAdapter CreateAdapter(IDbConnection connection, string sql)
        {
            var sqlConnection = connection as SqlConnection;
            return new SqlDataAdapter(sql, sqlConnection);
        }

        public override IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        public override object RetrieveKeyValue<T>(IDataReader reader, IDbCommand command)
        {
            var table = SchemaHelper.CreateTable<T>();
            // The parameter name comes from the same naming pattern used for save parameters, so
            // it matches the parameter added for the table's key column.
            var keyName = NamingPattern.GetSaveParameterName(table.KeyColumn);
            // The key is read from the command's parameter after execution; the reader is not
            // used.
            var keyValue = (command as SqlCommand).Parameters[keyName].Value;
            return keyValue;
        }
    }
}
