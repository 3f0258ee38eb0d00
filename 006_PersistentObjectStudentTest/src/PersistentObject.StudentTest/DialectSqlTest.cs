using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;
using PersistentObject.Oracle11GR2;
using PersistentObject.SqlServer2008R2;
using PersistentObject.SqlServer2012;
using PersistentObject.StudentTest.Entities;

namespace PersistentObject.StudentTest
{
    /// <summary>
    /// The SQL that each dialect builds, with no server.
    /// </summary>
    [TestClass]
    public class DialectSqlTest
    {
        [TestMethod]
        public void Oracle11GR2Sql()
        {
            var dialect = new Oracle11GR2Dialect();
            var like = new BinaryCriteria("LastName", "en", BinaryComparison.Like);

            var load = dialect.CreateLoadSql<Student>(like, null, 5, 0);
            StringAssert.Contains(load, "\"Student__0\".\"LastName\" like '%' || :P_");
            StringAssert.Contains(load, "WHERE ROWNUM <= 5");

            var delete = dialect.GetDeleteSql<Student>(like);
            StringAssert.Contains(delete, "like '%' || :P_");

            var insert = dialect.GetInsertSql<Student>();
            StringAssert.Contains(insert, "returning \"Id\" into :Student__0__Id");
        }

        [TestMethod]
        public void SqlServer2008R2Sql()
        {
            AssertSqlServerSql(new SqlServer2008R2Dialect());
        }

        [TestMethod]
        public void SqlServer2012Sql()
        {
            AssertSqlServerSql(new SqlServer2012Dialect());
        }

        private static void AssertSqlServerSql(BaseDialect dialect)
        {
            var bill = new BinaryCriteria("FirstName", "Bill");
            var load = dialect.CreateLoadSql<Student>(bill, new OrderBy[] { new OrderByProperty("Id") }, 5, 1);
            StringAssert.Contains(load, "row_number() over (order by [Student__0].[Id] ASC");
            StringAssert.Contains(load, "([Student__0].[FirstName] = @P_");
            StringAssert.Contains(load, "where [__PAGING__] between 6 and 10");

            var insert = dialect.GetInsertSql<Student>();
            StringAssert.Contains(insert, "values(@Student__0__FirstName,");
            StringAssert.Contains(insert, "select @Student__0__Id = cast(@@identity as int);");
        }
    }
}
