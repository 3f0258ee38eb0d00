/*
 * Runs the shared BaseOrmTest suite against MySQL by supplying a MySqlDialect and the
 * StudentsMySql connection configuration name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.MySql;

namespace PersistentObject.StudentTest
{
    [TestClass]
    public class OrmTestInMySql : BaseOrmTest
    {
        /// <summary>
        /// One dialect instance, shared by all test instances.
        /// </summary>
        private static BaseDialect dialect = new MySqlDialect();

        public override BaseDialect Dialect
        {
            get { return dialect;}
        }

        public override string ConfigName
        {
            get { return "StudentsMySql"; }
        }
    }
}
