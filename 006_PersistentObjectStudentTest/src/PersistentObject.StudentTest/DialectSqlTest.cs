using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;
using PersistentObject.Oracle11GR2;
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
    }
}
