/*
 * Supplies SQL Server ADO.NET objects to the shared persistence layer. Connections, transactions,
 * commands, adapters and parameters are created as System.Data.SqlClient types, and each method
 * casts the interface it receives to its SqlClient class. Queries are built by the paging SQL
 * creator, and after an insert the generated key is read back from a command parameter.
 */
using System.Data;
using System.Data.SqlClient;
using PersistentObject.Common;
using PersistentObject.Common.Schema;

namespace PersistentObject.SqlServer2008R2
{

    /// <summary>
    ///     微軟 sql server 2008 R2 方言
    /// </summary>
    public class SqlServer2008R2Dialect : BaseDialect
    {
        private static int BASE_PAGE_INDEX = 0;

        public SqlServer2008R2Dialect(SchemaConfig config = null)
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
            var cn = connection as SqlConnection;

            // BeginTransaction needs an open connection, so a closed connection is opened first.
            if (cn != null && cn.State == ConnectionState.Closed)
            {
                cn.Open();
            }
            var trans = cn.BeginTransaction();
            return trans;
        }

        public override IDbCommand CreateCommand(IDbTransaction transaction, string sql)
        {
            // The connection is taken from the transaction, so a null transaction yields a command
            // with no connection, and one must be assigned before the command runs.
            var cn = transaction != null ? transaction.Connection as SqlConnection : null;
            var trans = transaction as SqlTransaction;

            if (transaction == null)
            {
                return new SqlCommand(sql, cn);
            }

            return new SqlCommand(sql, cn, trans);
        }

        public override IDbCommand CreateCommand(IDbConnection connection, string sql)
        {
            var cn = connection as SqlConnection;
            return new SqlCommand(sql, cn);
        }

        public override IDbDataAdapter CreateAdapter(IDbConnection connection, string sql)
        {
            var cn = connection as SqlConnection;
            return new SqlDataAdapter(sql, cn);
        }

        public override IDbDataParameter CreateParameter()
        {
            return new SqlParameter();
        }

        /// <summary>
        ///     取得新增資料後自動新建的主鍵
        /// </summary>
        /// <typeparam name="T">類別</typeparam>
        /// <param name="reader">資料讀取器</param>
        /// <param name="command">資料庫命令</param>
        /// <returns>新建立的主鍵</returns>
        public override object RetrieveKeyValue<T>(IDataReader reader, IDbCommand command)
        {
            var table = SchemaHelper.CreateTable<T>();
            // The key is read from the command parameter whose name the naming pattern derives
            // from the key column, so the insert command must declare that parameter and have it
            // filled when it executes.
            var keyName = NamingPattern.GetSaveParameterName(table.KeyColumn);
            var sqlCommand = command as SqlCommand;
            var keyValue = sqlCommand.Parameters[keyName].Value;
            return keyValue;
        }

        /// <summary>
        /// Each call returns a new paging creator bound to this dialect.
        /// </summary>
        public override BaseSqlCreator GetSqlCreator(Table mainTable)
        {
            return new SqlCreatorForSqlServer2008R2(mainTable, this);
        }
    }
}
