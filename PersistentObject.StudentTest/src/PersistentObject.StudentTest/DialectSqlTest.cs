/*
 * Checks, with no database, the sql that the Oracle and both SQL Server dialects build for paged
 * loads, deletes and saves, how DbAccess flags drop columns from saves and loads, and that
 * parameter names made on many threads at once never repeat.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.Common.Attributes;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;
using PersistentObject.Oracle11GR2;
using PersistentObject.SqlServer2008R2;
using PersistentObject.SqlServer2012;
using PersistentObject.StudentTest.Entities;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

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

            // Page size 5 at index 0 becomes a ROWNUM <= 5 limit, and the Like value is prefixed
            // with '%' through Oracle's || concatenation.
            var load = dialect.CreateLoadSql<Student>(like, null, 5, 0);
            StringAssert.Contains(load, "\"Student__0\".\"LastName\" like '%' || :P_");
            StringAssert.Contains(load, "WHERE ROWNUM <= 5");

            var delete = dialect.GetDeleteSql<Student>(like);
            StringAssert.Contains(delete, "like '%' || :P_");

            var insert = dialect.GetInsertSql<Student>();
            // Oracle hands the new key back through a returning ... into clause bound to the key's
            // save parameter.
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

        [TestMethod]
        public void DbAccessLeavesColumnsOut()
        {
            var sqlServer = new SqlServer2012Dialect();
            // Id is left out of both the insert and update column lists, and so is Added, which is
            // marked Save = false; Price, marked Load = false, is saved but is missing from the
            // load select, where Added still appears.
            StringAssert.StartsWith(OneLine(sqlServer.GetInsertSql<Product>()), "insert into [Product]([Title],[Price]) values(@Product__0__Title,@Product__0__Price); select");
            StringAssert.StartsWith(OneLine(sqlServer.GetUpdateSql<Product>()), "update [Product] set [Title] = @Product__0__Title, [Price] = @Product__0__Price where");
            StringAssert.Contains(OneLine(sqlServer.CreateLoadSql<Product>(null, null)), "select [Product__0].[Id] as [Product__0__Id], [Product__0].[Title] as [Product__0__Title], [Product__0].[Added] as [Product__0__Added] from");

            var oracle = new Oracle11GR2Dialect();
            StringAssert.StartsWith(OneLine(oracle.GetInsertSql<Product>()), "insert into \"Product\"(\"Title\",\"Price\") values(:Product__0__Title,:Product__0__Price) returning");
            // Oracle's update still names the key, setting Id to itself ahead of the saved
            // columns.
            StringAssert.Contains(OneLine(oracle.GetUpdateSql<Product>()), "\"Id\" = \"Id\", \"Title\" = :Product__0__Title, \"Price\" = :Product__0__Price where");
        }

        [TestMethod]
        public void ParameterNamesOnManyThreads()
        {
            var names = new ConcurrentBag<string>();
            // All 20000 OperandValues built in parallel must get different parameter names, so
            // name generation must not hand out the same name twice under contention.
            Parallel.For(0, 20000, i => names.Add(new OperandValue(i).ParameterName));
            Assert.AreEqual(names.Distinct().Count() == 20000, true);
        }

        /// <summary>
        /// Joins multi-line sql into one line so that StartsWith and Contains can match text that
        /// spans line breaks.
        /// </summary>
        private static string OneLine(string sql)
        {
            return sql.Replace(Environment.NewLine, " ");
        }

        private static void AssertSqlServerSql(BaseDialect dialect)
        {
            var bill = new BinaryCriteria("FirstName", "Bill");
            var load = dialect.CreateLoadSql<Student>(bill, new OrderBy[] { new OrderByProperty("Id") }, 5, 1);
            StringAssert.Contains(load, "row_number() over (order by [Student__0].[Id] ASC");
            StringAssert.Contains(load, "([Student__0].[FirstName] = @P_");
            // Page index 1 with size 5 selects row numbers 1*5+1 = 6 through 2*5 = 10.
            StringAssert.Contains(load, "where [__PAGING__] between 6 and 10");

            var insert = dialect.GetInsertSql<Student>();
            StringAssert.Contains(insert, "values(@Student__0__FirstName,");
            StringAssert.Contains(insert, "select @Student__0__Id = cast(scope_identity() as int);");

            // A command built with a null transaction keeps its sql text unchanged.
            Assert.AreEqual(dialect.CreateCommand((IDbTransaction)null, "select 1").CommandText == "select 1", true);
        }
    }

    [Persist("Product")]
    public class Product
    {
        [Key(true)]
        public int Id { get; set; }

        public string Title { get; set; }

        [DbAccess(Save = false)]
        public DateTime Added { get; set; }

        [DbAccess(Load = false)]
        public decimal Price { get; set; }
    }
}
