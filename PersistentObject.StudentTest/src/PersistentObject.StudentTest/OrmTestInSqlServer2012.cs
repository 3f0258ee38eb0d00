/*
 * Runs the shared BaseOrmTest suite against SQL Server 2012 by supplying its dialect and the
 * StudentsSqlServer2012 connection configuration name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest
{
    [TestClass]
    public class OrmTestInSqlServer2012 : BaseOrmTest
    {
        private static BaseDialect dialect = new SqlServer2012Dialect();

        public override BaseDialect Dialect
        {
            get { return dialect;}
        }

        public override string ConfigName
        {
            get { return "StudentsSqlServer2012"; }
        }
    }
}
