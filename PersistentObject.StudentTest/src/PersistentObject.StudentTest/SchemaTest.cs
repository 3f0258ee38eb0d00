/*
 * Tests how SchemaHelper builds table descriptions from ClassA to ClassE and which exceptions bad
 * mappings raise. ClassB refers to itself and ClassD and ClassE refer to each other. The tests
 * check key columns, column counts, how deep CreateTable follows foreign keys into nested tables,
 * and how it numbers tables and key columns. The last test checks that a missing key, a doubled
 * key, an unknown sort property and a missing dialect each raise their own exception.
 */
using PersistentObject.StudentTest.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common.Criteria;
using PersistentObject.Common;
using PersistentObject.Common.Schema;
using PersistentObject.Common.Attributes;
using PersistentObject.Common.Exceptions;
using PersistentObject.Common.Sorts;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest
{
    [TestClass]
    public class SchemaTest
    {
        /// <summary>
        /// The field shares its type's name, so SchemaHelper.CreateTableInfo below calls the method
        /// on this instance. MSTest creates a new instance per test method, so each test gets its
        /// own helper.
        /// </summary>
        SchemaHelper SchemaHelper = new SchemaHelper();

        [TestMethod]
        public void CreateTableInfo()
        {
            TableInfo info = SchemaHelper.CreateTableInfo<ClassA>();            
            Assert.AreEqual(info.KeyColumn.Name == "Id", true);
            // List.Find returns the first match or null, so these two lines only prove that some
            // column refers to ClassB and some to ClassD. The next assert narrows the ClassB check
            // to the column named ClassBId2.
            Assert.AreEqual(info.ColumnList.Find(item => item.IsForeignKeyColumn &&  item.ForeignTableInfo.Name == "ClassB") !=null, true);
            Assert.AreEqual(info.ColumnList.Find(item => item.IsForeignKeyColumn &&  item.ForeignTableInfo.Name == "ClassD") !=null, true);
            Assert.AreEqual(info.ColumnList.Find(item => item.Name == "ClassBId2" && item.IsForeignKeyColumn &&  item.ForeignTableInfo.Name == "ClassB") !=null, true);

            var info2 = SchemaHelper.CreateTableInfo<ClassB>();
            Assert.AreEqual(info2.KeyColumn.Name == "Id", true);
            Assert.AreEqual(info2.ColumnList.Count == 7, true);
            Assert.AreEqual(info2.ColumnList.Find(item => item.IsForeignKeyColumn &&  item.ForeignTableInfo.Name == "ClassB") != null, true);
            
            var info4 = SchemaHelper.CreateTableInfo<ClassD>();
            Assert.AreEqual(info4.KeyColumn.Name == "Id", true);
            Assert.AreEqual(info4.ColumnList.Count == 7, true);
            // ClassD and ClassE point at each other, so this check and the one on ClassE confirm
            // the cycle is mapped on both sides.
            Assert.AreEqual(info4.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTableInfo.Name == "ClassE") != null, true);

            var info5 = SchemaHelper.CreateTableInfo<ClassE>();
            Assert.AreEqual(info5.KeyColumn.Name == "Id", true);
            Assert.AreEqual(info5.ColumnList.Count == 7, true);
            Assert.AreEqual(info5.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTableInfo.Name == "ClassD") != null, true);
        }

        [TestMethod]
        public void CreateTable()
        {
            Table table1 = SchemaHelper.CreateTable<ClassA>();
            Assert.AreEqual(table1.KeyColumn.ColumnName == "Id", true);
            Assert.AreEqual(table1.Sequence == 0, true);

            Column fkColumnB = table1.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");
            Assert.AreEqual(fkColumnB != null, true);

            Column fkColumnD = table1.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassD");
            Assert.AreEqual(fkColumnD != null, true);
            Assert.AreEqual(table1.KeyColumn.Sequence == 0, true);

            // The ClassA column named IMAGE must come back with a convertor attached.
            var imgCol = table1.ColumnList.Find(item => item.ColumnName == "IMAGE");
            Assert.AreEqual(imgCol.Convertor != null, true);


            // Each step looks up the ClassB foreign key inside the table reached by the previous
            // step. If a step returned null, the next line would throw NullReferenceException
            // before any assert ran.
            var bFk1 = table1.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");
            var bFk2 = bFk1.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");
            var bFk3 = bFk2.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");

            // Expected to be null: the third nested ClassB table has no ClassB foreign key, so
            // this branch stops after three ClassB tables below ClassA.
            var bFk4 = bFk3.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");

            // This repeats the walk from the column named ClassBId2, which also stops after three
            // ClassB tables.
            var bFk5 = table1.ColumnList.Find(item => item.ColumnName == "ClassBId2" && item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");
            var bFk6 = bFk5.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");
            var bFk7 = bFk6.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");

            var bFk8 = bFk7.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB");

            // This walk alternates D, E, D, E, D, E through the cycle. The seventh lookup finds no
            // ClassD column in the third ClassE table, so each type appears three times on this
            // path.
            var dFk1 = table1.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassD");
            var dFk2 = dFk1.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassE");
            var dFk3 = dFk2.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassD");

            var dFk4 = dFk3.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassE");
            var dFk5 = dFk4.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassD");
            var dFk6 = dFk5.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassE");

            var dFk7 = dFk6.ForeignTable.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassD");

            Assert.AreEqual(bFk2 != null, true);
            Assert.AreEqual(bFk3 != null, true);
            Assert.AreEqual(bFk4 == null, true);

            Assert.AreEqual(bFk6 != null, true);
            Assert.AreEqual(bFk7 != null, true);
            Assert.AreEqual(bFk8 == null, true);

            Assert.AreEqual(dFk2 != null, true);
            Assert.AreEqual(dFk3 != null, true);
            Assert.AreEqual(dFk4 != null, true);

            Assert.AreEqual(dFk5 != null, true);
            Assert.AreEqual(dFk6 != null, true);
            Assert.AreEqual(dFk7 == null, true);

            // ClassB tables are numbered from 0 on their own, apart from ClassA's 0. Numbering
            // goes level by level, first branch then the ClassBId2 branch: depth one gives 0 and
            // 1, depth two 2 and 3, depth three 4 and 5.
            Assert.AreEqual(bFk1.ForeignTable.Sequence == 0, true);
            Assert.AreEqual(bFk5.ForeignTable.Sequence == 1, true);
            Assert.AreEqual(bFk2.ForeignTable.Sequence == 2, true);
            Assert.AreEqual(bFk6.ForeignTable.Sequence == 3, true);
            Assert.AreEqual(bFk3.ForeignTable.Sequence == 4, true);
            Assert.AreEqual(bFk7.ForeignTable.Sequence == 5, true);

            // Key columns share one counter across every table, also level by level. The root key
            // is 0. Depth one gives first ClassB 1, ClassBId2 branch 2 and ClassD 3. Depth two
            // gives 4, 5 and the ClassE table 6. Depth three gives 7, 8 and the second ClassD
            // table 9.
            Assert.AreEqual(bFk1.ForeignTable.KeyColumn.Sequence == 1, true);
            Assert.AreEqual(bFk5.ForeignTable.KeyColumn.Sequence == 2, true);
            Assert.AreEqual(dFk1.ForeignTable.KeyColumn.Sequence == 3, true);
            Assert.AreEqual(bFk2.ForeignTable.KeyColumn.Sequence == 4, true);
            Assert.AreEqual(bFk6.ForeignTable.KeyColumn.Sequence == 5, true);
            Assert.AreEqual(dFk2.ForeignTable.KeyColumn.Sequence == 6, true);
            Assert.AreEqual(bFk3.ForeignTable.KeyColumn.Sequence == 7, true);
            Assert.AreEqual(bFk7.ForeignTable.KeyColumn.Sequence == 8, true);
            Assert.AreEqual(dFk3.ForeignTable.KeyColumn.Sequence == 9, true);

            // When built on its own, ClassB is the root, so its key column is numbered 0.
            Table table4 = SchemaHelper.CreateTable<ClassB>();
            Assert.AreEqual(table4.KeyColumn.ColumnName == "Id", true);
            Assert.AreEqual(table4.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassB") != null, true);
            Assert.AreEqual(table4.KeyColumn.Sequence == 0, true);

            Table table5 = SchemaHelper.CreateTable<ClassD>();
            Assert.AreEqual(table5.KeyColumn.ColumnName == "Id", true);
            Assert.AreEqual(table5.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassE") != null, true);

            Table table6 = SchemaHelper.CreateTable<ClassE>();
            Assert.AreEqual(table6.KeyColumn.ColumnName == "Id", true);
            Assert.AreEqual(table6.ColumnList.Find(item => item.IsForeignKeyColumn && item.ForeignTable.TableName == "ClassD") != null, true);
        }

        [TestMethod]
        public void MappingAndLoadingErrors()
        {
            // NoKey has a property named Id but no [Key], so the name alone does not make a key.
            // TwoKeys has two [Key] properties.
            Assert.ThrowsException<LackOfKeyException>(() => SchemaHelper.CreateTableInfo<NoKey>());
            Assert.ThrowsException<MultipleKeyException>(() => SchemaHelper.CreateTableInfo<TwoKeys>());
            var orderBys = new OrderBy[] { new OrderByProperty("Nothing") };
            // Sorting by a property Student lacks fails while the load SQL is built, with null
            // passed as the criteria.
            Assert.ThrowsException<UnknownPropertyNameException>(() => new SqlServer2012Dialect().CreateLoadSql<Student>(null, orderBys));
            // A null dialect is rejected with LackOfDialectException even though the connection
            // string is also empty.
            Assert.ThrowsException<LackOfDialectException>(() => new POConnection("", null));
        }
    }

    public class NoKey
    {
        public int Id { get; set; }
    }

    public class TwoKeys
    {
        [Key]
        public int Id { get; set; }

        [Key]
        public int Other { get; set; }
    }
}
