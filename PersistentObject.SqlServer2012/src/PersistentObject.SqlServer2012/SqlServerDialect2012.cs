/*
 * Implements the SQL Server dialect, which turns generic data-access requests into SqlClient
 * objects and SQL text. The connection, transaction, command, adapter and parameter factories wrap
 * the matching System.Data.SqlClient types. The Create*Sql methods hand the entity type T and this
 * dialect to shared creator classes, which build the statement text. A typical sequence is
 * CreateConnection, then CreateTransaction (which opens the connection if it is closed), then
 * CreateCommand with that transaction so the command is bound to both the connection and the
 * transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;

namespace PersistentObject.SqlServer2012 {
	public class SqlServerDialect2012 : BaseDialect {

        public SqlServerDialect2012() {}


        /// <summary>
        /// 创建连接
        /// </summary>
        /// <returns></returns>
        public override IDbConnection CreateConnection(string connectionString) {

            return new SqlConnection(connectionString);
            


        }

        /// <summary>
        /// 根据连接创建事务，创建事务时候如果连接
        /// 是关闭状态会自动打开
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public override IDbTransaction CreateTransaction(IDbConnection connection) {

            SqlConnection sqlconnection = connection as SqlConnection;
            // Only the Closed state triggers Open, so an already open connection is reused as is.
            // The check must come before BeginTransaction, which requires an open connection.
            if (sqlconnection != null && sqlconnection.State == ConnectionState.Closed) {
                sqlconnection.Open();
            }

            return sqlconnection.BeginTransaction();
            
        }

        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public override IDbCommand CreateCommand(IDbTransaction transaction, String sql) {

            // The connection is taken from the transaction, so the caller does not pass it
            // separately. With no transaction, the command is created without a connection, and
            // the caller must set one before executing it.
            SqlConnection conn = transaction == null ? null : transaction.Connection as SqlConnection;
            SqlTransaction sqlTransaction = transaction as SqlTransaction;

            if (transaction == null) {
                return new SqlCommand(sql, conn);
            } else {
                // SqlCommand needs both the connection and the transaction set to run inside that
                // transaction; passing only the connection would not enlist the command in it.
                return new SqlCommand(sql, conn, sqlTransaction);
            }
            
        }


        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public override IDbCommand CreateCommand(IDbConnection connection, String sql) {

            // If the connection is not a SqlConnection, the cast yields null and the command is
            // created without a connection.
            SqlConnection conn = connection as SqlConnection;
            
            return new SqlCommand(sql, conn);
           
        }

        /// <summary>
        /// 创建数据适配器
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public override IDbDataAdapter CreateAdapter(IDbConnection connection, String sql) {

            SqlConnection conn = connection as SqlConnection;
            // The SQL becomes the adapter's SelectCommand on the given connection. When the
            // adapter fills data, it opens a closed connection and closes it again afterwards.
            return new SqlDataAdapter(sql, conn);
            
        }
        
        /// <summary>
        /// 创建参数
        /// </summary>
        /// <returns></returns>
        public override IDbDataParameter CreateParameter() {
            return new SqlParameter();
        }

        /// <summary>
        /// 根据条件和排序创建查询SQL
        /// </summary>
        /// <param name="criteria"></param>
        /// <param name="orderBys"></param>
        /// <returns></returns>
        public override String CreateLoadSql<T>(BaseCriteria criteria, OrderBy[] orderBys, int pageSize, int pageIndex) {

            // The creator receives this dialect along with the entity type, so any
            // dialect-specific behaviour it relies on comes from this class. The pageSize and
            // pageIndex values go to it unchanged.
            BaseSelectSqlCreator creator = new BaseSelectSqlCreator(typeof(T), this);
            String sql = creator.Create(criteria, orderBys, pageSize, pageIndex);

            return sql;
        }


        /// <summary>
        /// 创建载入全部数据的SQL
        /// </summary>
        /// <param name="orderBys"></param>
        /// <returns></returns>
        public override String CreateLoadSql<T>(BaseCriteria criteria, OrderBy[] orderBys) {

            // This overload passes no paging values, so the creator builds the query for all rows
            // matching the criteria.
            BaseSelectSqlCreator creator = new BaseSelectSqlCreator(typeof(T), this);
            String sql = creator.Create(criteria, orderBys);

            return sql;
        }

        /// <summary>
        /// 创建保存SQL
        /// </summary>
        /// <returns></returns>
        public override string CreateSaveSql<T>() {
            BaseSaveSqlCreator creator = new BaseSaveSqlCreator(typeof(T), this);
            String sql = creator.Create();

            return sql;
        }

        /// <summary>
        /// 创建删除SQL
        /// </summary>
        /// <param name="criteria"></param>
        /// <returns></returns>
        public override string CreateDeleteSql<T>(BaseCriteria criteria) {
            // This builds a delete limited by the criteria; the parameterless overload below
            // builds it without criteria.
            BaseDeleteSqlCreator creator = new BaseDeleteSqlCreator(typeof(T), this);
            String sql = creator.Create(criteria);

            return sql;
        }

        /// <summary>
        /// 创建删除SQL
        /// </summary>
        /// <returns></returns>
        public override string CreateDeleteSql<T>() {
            BaseDeleteSqlCreator creator = new BaseDeleteSqlCreator(typeof(T), this);
            String sql = creator.Create();

            return sql;
        }
        private static int BASE_PAGE_INDEX = 0;
    }
}
