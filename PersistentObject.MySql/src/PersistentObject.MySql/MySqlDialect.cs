using System.Data;
using MySqlConnector;
using PersistentObject.Common;
using PersistentObject.Common.Schema;

namespace PersistentObject.MySql
{
    /// <summary>
    /// MySQL (and MariaDB) dialect, over MySqlConnector.
    /// </summary>
    public class MySqlDialect : BaseDialect
    {
        public MySqlDialect(SchemaConfig config = null)
            : base(config)
        {
        }

        protected override void InitializeNamingPattern()
        {
            this.NamingPattern = new NamingPatternForMySql();
        }

        /// <summary>
        /// Each call returns a new creator bound to the given table.
        /// </summary>
        public override BaseCriteriaCreator GetCriteriaCreator(Table mainTable)
        {
            return new CriteriaCreatorForMySql(mainTable, this);
        }

        public override BaseSqlCreator GetSqlCreator(Table mainTable)
        {
            return new SqlCreatorForMySql(mainTable, this);
        }

        public override IDbConnection CreateConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);
        }

        public override IDbTransaction CreateTransaction(IDbConnection connection)
        {
            var cn = connection as MySqlConnection;
            // A transaction can begin only on an open connection, so a closed one is opened here;
            // an open one is used as is.
            if (cn != null && cn.State == ConnectionState.Closed)
            {
                cn.Open();
            }
            return cn.BeginTransaction();
        }

        public override IDbCommand CreateCommand(IDbTransaction transaction, string sql)
        {
            // A null transaction gives a command with neither connection nor transaction.
            var cn = transaction != null ? transaction.Connection as MySqlConnection : null;
            return new MySqlCommand(sql, cn, transaction as MySqlTransaction);
        }

        public override IDbCommand CreateCommand(IDbConnection connection, string sql)
        {
            return new MySqlCommand(sql, connection as MySqlConnection);
        }

        public override IDbDataAdapter CreateAdapter(IDbConnection connection, string sql)
        {
            return new MySqlDataAdapter(sql, connection as MySqlConnection);
        }

        public override IDbDataParameter CreateParameter()
        {
            return new MySqlParameter();
        }

        /// <summary>
        /// MySqlConnector refuses a parameter that is not Input in a text command:
        /// the key comes back through the reader instead.
        /// </summary>
        public override void PrepareSaveParameters<T>(IDbCommand command, T obj)
        {
            // Must run after the base call, which fills the parameters whose directions the loop
            // then overrides.
            base.PrepareSaveParameters<T>(command, obj);
            foreach (IDataParameter p in command.Parameters)
            {
                p.Direction = ParameterDirection.Input;
            }
        }

        /// <summary>
        /// Reads the key that the save sql selects last: the new identity after an insert, the same key after an update.
        /// </summary>
        public override object RetrieveKeyValue<T>(IDataReader reader, IDbCommand command)
        {
            // Reads only the first column of the first row; null when the save sql returned no
            // row.
            return reader.Read() ? reader.GetValue(0) : null;
        }
    }
}
