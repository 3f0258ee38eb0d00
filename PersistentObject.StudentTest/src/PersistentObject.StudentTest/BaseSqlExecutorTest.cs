/*
 * Base for SqlExecutor tests: the constructor reads the StudentsSqlServer2012 connection string
 * and builds a POConnection and SqlExecutor with the subclass's Dialect.
 */
using System.Configuration;
using PersistentObject.Common;

namespace PersistentObject.StudentTest
{
    public abstract class BaseSqlExecutorTest
    {
        #region Properties
        public POConnection Connection { get; set; }
        public SqlExecutor Executor { get; set; }
        #endregion

        public BaseSqlExecutorTest()
        {
            string connstr = ConfigurationManager.ConnectionStrings["StudentsSqlServer2012"].ConnectionString;
            // Dialect is read during base construction, so an override must not rely on anything
            // set in a subclass constructor body.
            Connection = new POConnection(connstr, Dialect);
            Executor = new SqlExecutor(Connection);
        }

        public abstract BaseDialect Dialect { get; }
    }
}
