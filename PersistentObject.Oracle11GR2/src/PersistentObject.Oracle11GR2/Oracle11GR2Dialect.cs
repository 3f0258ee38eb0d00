/*
 * Binds the generic persistence layer to Oracle through System.Data.OracleClient.
 * InitializeNamingPattern installs the Oracle naming rules. The factory methods hand each table's
 * criteria and SQL building to the Oracle-specific creators and pass this dialect along. The
 * ADO.NET methods cast the provider-neutral interfaces to Oracle classes with as, so they expect
 * Oracle objects, and a cast that does not match yields null. RetrieveKeyValue reads a generated
 * key back from a command parameter whose name comes from the same naming pattern.
 */
using System.Data;
using PersistentObject.Common;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;
using System.Data.OracleClient;

namespace PersistentObject.Oracle11GR2 {
  public class Oracle11GR2Dialect : BaseDialect {
    public Oracle11GR2Dialect(SchemaConfig config = null)
      : base(config) {
    }

    protected override void InitializeNamingPattern() {
      this.NamingPattern = new NamingPatternForOracle();
    }

    #region Criteria Creator

    public override BaseCriteriaCreator GetCriteriaCreator(Table mainTable) {
      return new CriteriaCreatorForOracle(mainTable, this);
    }

    #endregion

    #region Sql Creator

    public override BaseSqlCreator GetSqlCreator(Table mainTable) {
      return new SqlCreatorForOracle(mainTable, this);
    }

    #endregion

    #region Ado.net
    public override IDbConnection CreateConnection(string connectionString) {
      return new OracleConnection(connectionString);
    }

    public override IDbTransaction CreateTransaction(IDbConnection connection) {
      OracleConnection conn = connection as OracleConnection;
      // Only a Closed connection is opened, because BeginTransaction needs an open one; a
      // connection that is already open is reused as it is.
      bool notOpened = conn != null && conn.State == ConnectionState.Closed;

      if (notOpened) {
        conn.Open();
      }

      return conn.BeginTransaction();
    }

    public override IDbCommand CreateCommand(IDbTransaction transaction, string sql) {
      // Without a transaction no connection can be taken from it, so the command is created with a
      // null connection.
      OracleConnection conn = transaction != null ? transaction.Connection as OracleConnection : null;
      OracleTransaction oTransaction = transaction as OracleTransaction;

      if (transaction == null) {
        return new OracleCommand(sql, conn);
      } else {
        return new OracleCommand(sql, conn, oTransaction);
      }

    }

    public override IDbCommand CreateCommand(IDbConnection connection, string sql) {
      OracleConnection conn = connection as OracleConnection;

      return new OracleCommand(sql, conn);
    }

    public override IDbDataAdapter CreateAdapter(IDbConnection connection, string sql) {
      OracleConnection conn = connection as OracleConnection;

      return new OracleDataAdapter(sql, conn);
    }

    public override IDbDataParameter CreateParameter() {
      return new OracleParameter();
    }

    public override object RetrieveKeyValue<T>(IDataReader reader, IDbCommand command) {
      // Rebuilds the schema of T to find its key column. It then reads that column's save
      // parameter, for example :T__ID, from the executed command and returns the parameter's
      // Value.
      Table table = base.SchemaHelper.CreateTable<T>();

      string keyParameterName = base.NamingPattern.GetSaveParameterName(table.KeyColumn);
      object retVal = (command as OracleCommand).Parameters[keyParameterName].Value;


      return retVal;
    }

    #endregion
  }
}
