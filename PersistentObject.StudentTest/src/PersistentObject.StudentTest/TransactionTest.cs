/*
 * Runs the same transaction tests against Oracle, MySQL and two SQL Server dialects. The abstract
 * base reads a named connection string from the application configuration and opens a POConnection
 * with the dialect that each concrete [TestClass] returns along with its config name. One test
 * saves two rows, deletes them inside a transaction and commits, then checks that none are left.
 * The other rolls back a save and checks that the row is gone.
 */
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.MySql;
using PersistentObject.Oracle11GR2;
using PersistentObject.SqlServer2008R2;
using PersistentObject.SqlServer2012;
using PersistentObject.StudentTest.Entities;
using System;
using System.Configuration;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PersistentObject.StudentTest
{
    public abstract class TransactionTest
    {
        #region properties

        private POConnection _connection;

        public POConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }
        public abstract BaseDialect Dialect
        {
            get;
        }

        public abstract string ConfigName
        {
            get;
        }
        #endregion

        /// <summary>
        /// The constructor calls the abstract ConfigName and Dialect, so overrides must not rely on
        /// state set in a derived constructor; the ones here return a static field and a literal.
        /// The ConnectionStrings indexer returns null for an unknown name, so a missing entry fails
        /// construction with NullReferenceException.
        /// </summary>
        public TransactionTest()
        {
            var connectionString = ConfigurationManager.ConnectionStrings[ConfigName].ConnectionString;
            Connection = new POConnection(connectionString, Dialect);
        }

        [TestMethod]
        public void Transaction()
        {

            Connection.BeginTransaction();

            Student student = new Student() { FirstName = "Test", LastName = "Test" };
            Connection.Save(student);
            Assert.AreEqual(student.Id > 0, true);

            Student student2 = new Student() { FirstName = "Test", LastName = "Test" };
            Connection.Save(student2);
            Assert.AreEqual(student2.Id > 0, true);

            // The delete inside the transaction removes every Student matched by FirstName "Test",
            // including rows left by earlier runs. That is why the load after commit can expect
            // zero.
            BaseCriteria crt = new BinaryCriteria("FirstName", "Test");
            Connection.Delete<Student>(crt);

            Connection.CommitTransaction();
            var list = Connection.Load<Student>(crt);
            Assert.AreEqual(list.Count() == 0, true);
        }

        [TestMethod]
        public void RollbackTransaction()
        {
            BaseCriteria crt = new BinaryCriteria("FirstName", "Rollback");
            Connection.BeginTransaction();
            Connection.Save(new Student() { FirstName = "Rollback", LastName = "Test" });
            // The count runs inside the open transaction and sees the uncommitted row. It expects
            // exactly 1, so it requires that no "Rollback" rows exist beforehand.
            Assert.AreEqual(Connection.Count<Student>(crt) == 1, true);

            Connection.RollbackTransaction();
            Assert.AreEqual(Connection.Count<Student>(crt) == 0, true);
        }
    }

    [TestClass]
    public class TransactionTestInOracle11GR2 : TransactionTest
    {
        /// <summary>
        /// The static field is shared by every instance of this test class and is set before the
        /// base constructor reads it through Dialect.
        /// </summary>
        static BaseDialect dialect = new Oracle11GR2Dialect();

        public override BaseDialect Dialect
        {
            get { return dialect; }
        }

        public override string ConfigName
        {
            get { return "StudentsOracle"; }
        }
    }

    [TestClass]
    public class TransactionTestInMySql : TransactionTest
    {
        static BaseDialect dialect = new MySqlDialect();

        public override BaseDialect Dialect
        {
            get { return dialect; }
        }

        public override string ConfigName
        {
            get { return "StudentsMySql"; }
        }
    }

    [TestClass]
    public class TransactionTestInSqlServer2008 : TransactionTest
    {
        static BaseDialect dialect = new SqlServer2008R2Dialect();

        public override BaseDialect Dialect
        {
            get { return dialect; }
        }

        public override string ConfigName
        {
            get { return "StudentsSqlServer2008R2"; }
        }
    }

    [TestClass]
    public class TransactionTestInSqlServer2012 : TransactionTest
    {
        static BaseDialect dialect = new SqlServer2012Dialect();

        public override BaseDialect Dialect
        {
            get { return dialect; }
        }

        public override string ConfigName
        {
            get { return "StudentsSqlServer2012"; }
        }
    }
}
