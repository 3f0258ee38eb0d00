/*
 * Exercises SqlExecutor directly against SQL Server 2012 with hand-written SQL, checking how
 * result columns and parameters map onto ClassA and ClassB. Load tests alias columns as
 * Type__index__Property, where the index tells apart several joins of the same table, and expect
 * ClassA and its two ClassB references to be filled. Save tests send an upsert script whose
 * parameters use the @ClassA__0__Property form and read the key back from a ClassA__Id column.
 * Delete tests bind either a hand-built parameter list or an entity's values. The tests depend on
 * rows already in the database and on image files at fixed paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.SqlServer2012;
using PersistentObject.StudentTest.Entities;

namespace PersistentObject.StudentTest
{
    [TestClass]
    public class SqlExecutorTestInSqlServer2012 : BaseSqlExecutorTest
    {
        /// <summary>
        /// Static, so it is already set when the base constructor reads Dialect.
        /// </summary>
        private static BaseDialect dialect = new SqlServer2012Dialect();
        public override BaseDialect Dialect
        {
            get { return dialect; }
        }

        [TestMethod]
        public void LoadWithNamedColumns()
        {
            // ClassB is joined twice, through ClassBId and ClassBId2, as ClassB0 and ClassB1.
            // Their aliases carry index 0 and 1 so the two column sets stay apart. The asserts
            // expect index 0 to fill ClassBId and index 1 to fill ClassBId2. ClassB1 omits IMAGE,
            // and ClassA's ClassDId is not selected.
            string sql = @"
select
[ClassA0].[Id] as ClassA__0__Id,
[ClassA0].[BOOL] as ClassA__0__BOOL,
[ClassA0].[INT] as ClassA__0__INT,
[ClassA0].[STRING] as ClassA__0__STRING,
[ClassA0].[DATETIME] as ClassA__0__DATETIME,
[ClassA0].[DECIMAL] as ClassA__0__DECIMAL,
[ClassA0].[IMAGE] as ClassA__0__IMAGE,
[ClassA0].[ClassBId] as ClassA__0__ClassBId,
[ClassA0].ClassBId2 as ClassA__0__ClassBId2,

[ClassB0].[Id] as ClassB__0__Id,
[ClassB0].[BOOL] as ClassB__0__BOOL,
[ClassB0].[INT] as ClassB__0__INT,
[ClassB0].[STRING] as ClassB__0__STRING,
[ClassB0].[DATETIME] as ClassB__0__DATETIME,
[ClassB0].[DECIMAL] as ClassB__0__DECIMAL,
[ClassB0].[IMAGE] as ClassB__0__IMAGE,

[ClassB1].[Id] as ClassB__1__Id,
[ClassB1].[BOOL] as ClassB__1__BOOL,
[ClassB1].[INT] as ClassB__1__INT,
[ClassB1].[STRING] as ClassB__1__STRING,
[ClassB1].[DATETIME] as ClassB__1__DATETIME,
[ClassB1].[DECIMAL] as ClassB__1__DECIMAL

from [ClassA] [ClassA0]
left join [ClassB] [ClassB0] on [ClassB0].[Id] = [ClassA0].ClassBId
left join [ClassB] [ClassB1] on [ClassB1].[Id] = [ClassA0].ClassBId2
";
            // The null parameter list matches a query that has no parameters.
            var classAs = Executor.Load<ClassA>(sql, null);
            Assert.AreEqual(classAs.Count() > 0, true);
            var aa = classAs.First();
            Assert.AreEqual(aa.BOOL, true);
            Assert.AreEqual(aa.INT == 10, true);
            Assert.AreEqual(aa.STRING == "A", true);
            Assert.AreEqual(aa.DATETIME == new DateTime(2013, 1, 1), true);
            Assert.AreEqual(aa.DECIMAL == (decimal)10.01, true);
            Assert.AreEqual(aa.ClassBId.BOOL, true);
            // The stored ClassB rows are expected to have INT = Id + 10 and DECIMAL = Id + 1.01,
            // so Id 1 gives INT 11 and DECIMAL 2.01.
            Assert.AreEqual(aa.ClassBId.INT == aa.ClassBId.Id + 10, true);
            Assert.AreEqual(aa.ClassBId.STRING == "B1", true);
            Assert.AreEqual(aa.ClassBId.DATETIME == new DateTime(2013, 1, 1), true);
            Assert.AreEqual(aa.ClassBId.DECIMAL == aa.ClassBId.Id + (decimal)1.01, true);
            Assert.AreEqual(aa.ClassBId2.BOOL, true);
            Assert.AreEqual(aa.ClassBId2.INT == aa.ClassBId2.Id + 10, true);
            Assert.AreEqual(aa.ClassBId2.STRING == "BB1", true);
            Assert.AreEqual(aa.ClassBId2.DATETIME == new DateTime(2013, 1, 1), true);
            Assert.AreEqual(aa.ClassBId2.DECIMAL == aa.ClassBId2.Id + (decimal)1.01, true);
        }

        [TestMethod]
        public void LoadWithDefaultColumns()
        {
            // Selects whole rows with * and no aliases, so the same column names repeat across
            // seven copies of two tables. The asserts still expect ClassA and both ClassB
            // references to be mapped. ClassB2 to ClassB5 follow each ClassB's self-reference two
            // more levels.
            string sql = @"
select
[ClassA0].*,
[ClassB0].*,
[ClassB1].*,
[ClassB2].*,
[ClassB3].*,
[ClassB4].*,
[ClassB5].*

from [ClassA] [ClassA0]
left join [ClassB] [ClassB0] on [ClassB0].[Id] = [ClassA0].ClassBId
left join [ClassB] [ClassB1] on [ClassB1].[Id] = [ClassA0].ClassBId2
left join [ClassB] ClassB2 on ClassB2.Id = ClassB0.ClassBId
left join ClassB ClassB3 on ClassB3.Id = ClassB1.ClassBId
left join ClassB ClassB4 on ClassB4.Id = ClassB2.ClassBId
left join ClassB ClassB5 on ClassB5.Id = ClassB3.ClassBId
";
            var classAs = Executor.Load<ClassA>(sql, null);
            Assert.AreEqual(classAs.Count() > 0, true);
            var aa = classAs.First();
            Assert.AreEqual(aa.BOOL, true);
            Assert.AreEqual(aa.INT == 10, true);
            Assert.AreEqual(aa.STRING == "A", true);
            Assert.AreEqual(aa.DATETIME == new DateTime(2013, 1, 1), true);
            Assert.AreEqual(aa.DECIMAL == (decimal)10.01, true);
            Assert.AreEqual(aa.IMAGE != null, true);
            // Removes any earlier copy, then writes the IMAGE read from the database back out as a
            // PNG at a fixed path.
            if (File.Exists(@"d:\logo2.png"))
                File.Delete(@"d:\logo2.png");
            aa.IMAGE.Save(@"d:\logo2.png", ImageFormat.Png);
            Assert.AreEqual(aa.ClassBId.BOOL, true);
            Assert.AreEqual(aa.ClassBId.INT == aa.ClassBId.Id + 10, true);
            Assert.AreEqual(aa.ClassBId.STRING == "B1", true);
            Assert.AreEqual(aa.ClassBId.DATETIME == new DateTime(2013, 1, 1), true);
            Assert.AreEqual(aa.ClassBId.DECIMAL == aa.ClassBId.Id + (decimal)1.01, true);
            Assert.AreEqual(aa.ClassBId2.BOOL, true);
            Assert.AreEqual(aa.ClassBId2.INT == aa.ClassBId2.Id + 10, true);
            Assert.AreEqual(aa.ClassBId2.STRING == "BB1", true);
            Assert.AreEqual(aa.ClassBId2.DATETIME == new DateTime(2013, 1, 1), true);
            Assert.AreEqual(aa.ClassBId2.DECIMAL == aa.ClassBId2.Id + (decimal)1.01, true);
        }

        [TestMethod]
        public void SaveNewObject()
        {
            // Upsert: counts rows with the given Id. If one exists, it updates that row and
            // selects the same Id. Otherwise it inserts and selects @@identity cast to int. Both
            // branches return the key in a ClassA__Id column. Of the three foreign keys, only
            // ClassBId is written.
            string sql = @"
declare @__count int; set @__count = 0;
select @__count = count(1) 
from [ClassA]
where Id = @ClassA__0__Id;
if(@__Count > 0)
begin
update [ClassA] set
    [BOOL] = @ClassA__0__BOOL,
    [INT] = @ClassA__0__INT,
    [STRING] = @ClassA__0__STRING,
    [DATETIME] = @ClassA__0__DATETIME,
    [DECIMAL] = @ClassA__0__DECIMAL,
    [IMAGE] = @ClassA__0__IMAGE,
    [ClassBId] = @ClassA__0__ClassBId
where Id = @ClassA__0__Id
select @ClassA__0__Id as ClassA__Id
end
else
begin
insert into [ClassA]([BOOL],[INT],[STRING],[DATETIME],[DECIMAL],[IMAGE], [ClassBId])
values(@ClassA__0__BOOL, @ClassA__0__INT, @ClassA__0__STRING, @ClassA__0__DATETIME, @ClassA__0__DECIMAL, @ClassA__0__IMAGE, @ClassA__0__ClassBId)
select cast(@@identity as int) as ClassA__Id
end
";
            // Id is left at 0, so unless a row with Id 0 exists the count is 0 and the insert
            // branch runs.
            var aa = new ClassA()
            {
                BOOL = false,
                INT = 20,
                STRING = "BB",
                DATETIME = new DateTime(2014, 1, 1),
                DECIMAL = (decimal)20.01,                
                IMAGE = Image.FromFile(@"D:\logo.png"),
                ClassBId = new ClassB() {Id = 1}
            };
            // The returned object's Id is expected to hold the key selected by the script, so a
            // positive value means a row was written.
            var aa1 = Executor.Save(sql, aa);
            Assert.AreEqual(aa1.Id > 0, true);
            // Image.FromFile keeps the source file open until the image is disposed.
            aa.IMAGE.Dispose();
        }

        [TestMethod]
        public void SaveExistObject()
        {
            // Same upsert script as SaveNewObject.
            string sql = @"
declare @__count int; set @__count = 0;
select @__count = count(1) 
from [ClassA]
where Id = @ClassA__0__Id;
if(@__Count > 0)
begin
update [ClassA] set
    [BOOL] = @ClassA__0__BOOL,
    [INT] = @ClassA__0__INT,
    [STRING] = @ClassA__0__STRING,
    [DATETIME] = @ClassA__0__DATETIME,
    [DECIMAL] = @ClassA__0__DECIMAL,
    [IMAGE] = @ClassA__0__IMAGE,
    [ClassBId] = @ClassA__0__ClassBId
where Id = @ClassA__0__Id
select @ClassA__0__Id as ClassA__Id
end
else
begin
insert into [ClassA]([BOOL],[INT],[STRING],[DATETIME],[DECIMAL],[IMAGE], [ClassBId])
values(@ClassA__0__BOOL, @ClassA__0__INT, @ClassA__0__STRING, @ClassA__0__DATETIME, @ClassA__0__DECIMAL, @ClassA__0__IMAGE, @ClassA__0__ClassBId)
select cast(@@identity as int) as ClassA__Id
end
";
            // Id 3 is expected to exist, so the update branch runs and returns 3. If no such row
            // exists, the insert branch runs and a new identity comes back instead.
            var aa = new ClassA()
            {
                Id = 3,
                BOOL = false,
                INT = 20,
                STRING = "CC",
                DATETIME = new DateTime(2014, 1, 1),
                DECIMAL = (decimal)20.01,
                IMAGE = Image.FromFile(@"D:\logo.png"),
                ClassBId = new ClassB() { Id = 1 }
            };
            var aa1 = Executor.Save(sql, aa);
            Assert.AreEqual(aa1.Id > 0, true);
            aa.IMAGE.Dispose();
        }

        [TestMethod]
        public void DeleteByScript()
        {
            // Uses a plain @Id parameter rather than the @ClassA__0__Id form, because its value
            // comes from the list built below and not from an entity.
            string sql = @"
delete ClassA__0
from [ClassA] ClassA__0
where Id = @Id;
";
            // The dialect supplies the provider-specific parameter object, and its name must match
            // @Id in the script.
            var param = Dialect.CreateParameter();
            param.ParameterName = "@Id";
            param.Value = 4;
            param.DbType = DbType.Int32;

            List<IDataParameter> parameters = new List<IDataParameter>();
            parameters.Add(param);

            // Deletes the row with Id 4 if it exists; the test asserts nothing afterwards.
            Executor.Delete<ClassA>(sql, parameters);
        }

        [TestMethod]
        public void DeleteSingleObject()
        {
            // This parameter uses the entity form @ClassA__0__Id, so its value is taken from the
            // ClassA passed to Delete.
            string sql = @"
delete ClassA__0
from [ClassA] ClassA__0
where Id = @ClassA__0__Id;
";
            // The WHERE clause reads only Id 4; the other values, including the image, are not
            // referenced by this script.
            var aa = new ClassA()
            {
                Id = 4,
                BOOL = false,
                INT = 20,
                STRING = "BB",
                DATETIME = new DateTime(2014, 1, 1),
                DECIMAL = (decimal)20.01,
                IMAGE = Image.FromFile(@"D:\logo.png"),
                ClassBId = new ClassB() { Id = 1 }
            };
            var aa1 = Executor.Delete(sql, aa);
            aa.IMAGE.Dispose();
        }
    }
}
