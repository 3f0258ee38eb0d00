/*
 * Runs the shared BaseOrmTest suite against SQL Server 2008 R2 by supplying its dialect and the
 * StudentsSqlServer2008R2 connection configuration name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.SqlServer2008R2;

namespace PersistentObject.StudentTest
{
    [TestClass]
    public class OrmTestInSqlServer2008 : BaseOrmTest
    {
        private static BaseDialect dialect = new SqlServer2008R2Dialect();

        public override BaseDialect Dialect
        {
            get { return dialect;}
        }

        public override string ConfigName
        {
            get { return "StudentsSqlServer2008R2"; }
        }
    }
}
