/*
 * Abstract base for database integration tests of the PersistentObject mapper, run once per
 * concrete subclass that supplies a SQL dialect and a connection-string name. The constructor
 * builds one POConnection from those two values, and every test method then drives Load, Count,
 * Save and Delete, the fluent builders and SqlExecutor through that shared connection. Most
 * assertions depend on seeded rows, such as student 9 named Ross Geller and ClassB values derived
 * from their Id. The delete tests call SaveNew first to create the rows they remove, and
 * FluentBuilders deletes the row it inserts so that later runs still find exactly one match.
 */
using System;
using PersistentObject.Common.Criteria;
using PersistentObject.Common.Sorts;
using PersistentObject.StudentTest.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using PersistentObject.Common;
using System.Drawing;
using System.Configuration;

namespace PersistentObject.StudentTest
{
	public abstract class BaseOrmTest
	{
		/// <summary>
		/// Read by the base constructor, which runs before the subclass constructor body, so an
		/// override must not depend on fields that constructor sets.
		/// </summary>
		public abstract BaseDialect Dialect {get;}
		public abstract string ConfigName {get;}

		POConnection c;
		public POConnection Connection {get {return c;} set {c = value;}}

		public BaseOrmTest()
		{
			// The name must match an entry in the application's connectionStrings section; a
			// missing entry makes the indexer return null, and reading ConnectionString then
			// throws.
			var cs = ConfigurationManager.ConnectionStrings[ConfigName].ConnectionString;
			Connection = new POConnection(cs, Dialect);
		}

		/// <summary>
		/// Resolved against the test run's base directory, so logo.png must be deployed next to the
		/// test assembly for SaveNew to open it.
		/// </summary>
		static string IMAGE_PATH = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.png");

        #region general function

		[TestMethod]
		public void LoadWithoutCriteria()
		{
			// A null criteria loads every ClassA row, and ordering by Id makes First the lowest
			// Id, the row whose seeded values are checked below.
			var cs = Connection.Load<ClassA>(null, new OrderBy[]{new OrderByProperty("Id")});
			Assert.AreEqual(cs.Count() > 0, true);

			var c = cs.First();
			Assert.AreEqual(c.BOOL, true);
			Assert.AreEqual(c.INT == 10, true);
			Assert.AreEqual(c.STRING == "A", true);
			Assert.AreEqual(c.DATETIME == new DateTime(2013, 1, 1), true);
			Assert.AreEqual(c.DECIMAL == 10.01m, true);

			Assert.AreEqual(c.ClassBId.BOOL, true);
			// Seeded ClassB rows hold INT as Id plus 10 and DECIMAL as Id plus 0.01, so a row with
			// Id 1 must read back 11 and 1.01.
			Assert.AreEqual(c.ClassBId.INT == c.ClassBId.Id + 10, true);
			Assert.AreEqual(c.ClassBId.STRING == "B1", true);
			Assert.AreEqual(c.ClassBId.DATETIME == new DateTime(2013, 1, 1), true);
			Assert.AreEqual(c.ClassBId.DECIMAL == (decimal)c.ClassBId.Id + 0.01m, true);

			Assert.AreEqual(c.ClassBId2.BOOL, true);
			Assert.AreEqual(c.ClassBId2.INT == c.ClassBId2.Id + 10, true);
			Assert.AreEqual(c.ClassBId2.STRING == "BB1", true);
			Assert.AreEqual(c.ClassBId2.DATETIME == new DateTime(2013, 1, 1), true);
			Assert.AreEqual(c.ClassBId2.DECIMAL == (decimal)c.ClassBId2.Id + 0.01m, true);
		}

		[TestMethod]
		public void LoadPagingWithCriteria()
		{
			var c = new BinaryCriteria("Id", 3, BinaryComparison.GreaterThan);
			var o = new OrderBy[]{new OrderByProperty("Id")};
			// Taking 5 as page size and 1 as zero-based page index, matching the fluent PageSize
			// and PageIndex calls below: with contiguous ids, Id greater than 3 puts ids 4 to 8 on
			// page 0, so page 1 starts at 9.
			var s = Connection.Load<Student>(c, o, 5,1);
			Assert.AreEqual(s.Count() > 0, true);
			var s1 = s.First();
			Assert.AreEqual(s1.Id == 9, true);
			Assert.AreEqual(s1.FirstName == "Ross", true);
			Assert.AreEqual(s1.LastName == "Geller", true);

			// With no filter and no order, page 0 holds ids 1 to 5, so page 1 is expected to start
			// at Id 6.
			var s2 = Connection.Load<Student>(null, null, 5,1);
			Assert.AreEqual(s2.Count() > 0, true);
			var s21 = s2.First();
			Assert.AreEqual(s21.Id == 6, true);
			Assert.AreEqual(s21.FirstName == "Mary", true);
			Assert.AreEqual(s21.LastName == "Bangert", true);
		}

		[TestMethod]
		public void CountWithCriteria()
		{
			BaseCriteria c = new BinaryCriteria("FirstName", "Bill");
			int c1 = Connection.Count<Student>(c);
			Assert.AreEqual(c1 > 0, true);
			int c2 = Connection.Count<Student>();
			Assert.AreEqual(c2 > 0, true);
			// Comparing to a null value is expected to match no rows, unlike NullCriteria, which
			// the null criteria tests show selects missing values.
			int c3 = Connection.Count<Student>(new BinaryCriteria("FirstName", (string)null));
			Assert.AreEqual(c3 == 0, true);
		}

        #endregion

        #region binary criteria

		[TestMethod]
		public void LoadWithBinaryCriteria()
		{
			BaseCriteria c = new BinaryCriteria ("FirstName", "Bill");
			var s = Connection.Load<Student> (c, null);
			Assert.AreEqual(s.First() != null, true);

			BaseCriteria c1 = new BinaryCriteria ("LastName", "Geller");
			var s1 = Connection.Load<Student> (c1, null);
			Assert.AreEqual(s1.Count() > 0, true);
			var store = s1.First();
			Assert.AreEqual(store.LastName == "Geller", true);


			// A dotted path follows the Tutor reference from Teacher and filters on a property of
			// the referenced entity.
			BaseCriteria tc = new BinaryCriteria ("Tutor.FirstName", "David");
			var ts = Connection.Load<Teacher> (tc, null);
			Assert.AreEqual(ts.Count() > 0, true);
			var tch = ts.First();
			Assert.AreEqual(tch.Tutor.FirstName == "David", true);

			// Two hops, Tutor then Gender, so the load must resolve nested references both for
			// filtering and for the returned object graph.
			BaseCriteria tc2 = new BinaryCriteria ("Tutor.Gender.Name", "Male");
			var ts2 = Connection.Load<Teacher> (tc2, null);
			Assert.AreEqual(ts2.Count() > 0, true);
			var tch2 = ts2.First();
			Assert.AreEqual(tch2.Tutor.Gender.Name == "Male", true);


		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByNotEqual()
		{
			BaseCriteria c = new BinaryCriteria ("FirstName", "Bill", BinaryComparison.NotEqual);
			var s = Connection.Load<Student> (c, null);
			Assert.AreEqual(s.First() != null, true);

			BaseCriteria c1 = new BinaryCriteria ("LastName", "Geller", BinaryComparison.NotEqual);
			var s1 = Connection.Load<Student> (c1, null);
			Assert.AreEqual(s1.Count() > 0, true);


			BaseCriteria tc = new BinaryCriteria ("Tutor.FirstName", "David", BinaryComparison.NotEqual);
			var ts = Connection.Load<Teacher> (tc, null);
			Assert.AreEqual(ts.Count() > 0, true);


			BaseCriteria tc2 = new BinaryCriteria ("Tutor.Gender.Name", "Male", BinaryComparison.NotEqual);
			var ts2 = Connection.Load<Teacher> (tc2, null);
			Assert.AreEqual(ts2.Count() > 0, true);


		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByGreaterThan()
		{
			BaseCriteria b = new BinaryCriteria ("Birthday", new DateTime(1991, 1, 1), BinaryComparison.GreaterThan);
			// The single-argument overload leaves ordering unspecified, so these tests only check
			// that some row matches.
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);

			BaseCriteria b1 = new BinaryCriteria ("Id", 10, BinaryComparison.GreaterThan);
			var s1 = Connection.Load<Student> (b1);
			Assert.AreEqual(s1.Count() > 0, true);

		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByGreaterThanOrEqual()
		{
			BaseCriteria b = new BinaryCriteria ("Birthday", new DateTime(1991, 1, 1), BinaryComparison.GreaterThanOrEqual);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);

			BaseCriteria b1 = new BinaryCriteria ("Id", 10, BinaryComparison.GreaterThanOrEqual);
			var s1 = Connection.Load<Student> (b1);
			Assert.AreEqual(s1.Count() > 0, true);

		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByLessThan()
		{
			BaseCriteria b = new BinaryCriteria ("Birthday", new DateTime(1991, 1, 1), BinaryComparison.LessThan);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);

			BaseCriteria b1 = new BinaryCriteria ("Id", 10, BinaryComparison.LessThan);
			var s1 = Connection.Load<Student> (b1);
			Assert.AreEqual(s1.Count() > 0, true);

		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByLessThanOrEqual()
		{
			BaseCriteria b = new BinaryCriteria ("Birthday", new DateTime(1991, 1, 1), BinaryComparison.LessThanOrEqual);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);

			BaseCriteria b1 = new BinaryCriteria ("Id", 10, BinaryComparison.LessThanOrEqual);
			var s1 = Connection.Load<Student> (b1);
			Assert.AreEqual(s1.Count() > 0, true);

		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByBeginWith()
		{
			BaseCriteria b = new BinaryCriteria ("FirstName", "R", BinaryComparison.BeginWith);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByEndWith()
		{
			BaseCriteria b = new BinaryCriteria ("LastName", "on", BinaryComparison.EndWith);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithBinaryCriteriaByLike()
		{
			BaseCriteria b = new BinaryCriteria ("LastName", "en", BinaryComparison.Like);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithBinaryCriteriaNotLike()
		{
			BaseCriteria b = new BinaryCriteria ("LastName", "en", BinaryComparison.NotLike);
			var s = Connection.Load<Student> (b);
			Assert.AreEqual(s.Count() > 0, true);
		}

        #endregion

        #region null criteria

		[TestMethod]
		public void LoadWithNullCriteria()
		{
			BaseCriteria c = new NullCriteria("Score");
            var s = Connection.Load<CourseSelection>(c);
            Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithNullCriteriaWithNotCriteria()
		{
			// Wrapping in NotCriteria inverts the check to selections whose Score has a value;
			// both tests need seeded rows of each kind.
			BaseCriteria c = new NotCriteria(new NullCriteria("Score"));
            var s = Connection.Load<CourseSelection>(c);
            Assert.AreEqual(s.Count() > 0, true);
		}

        #endregion

        #region between criteria

		[TestMethod]
		public void LoadWithBetweenCriteria()
		{
			// Both bounds are dates inside the seeded SelectDate range, so at least one selection
			// must fall between them.
			BaseCriteria c = new BetweenCriteria("SelectDate", new DateTime(2013,1,2), new DateTime(2013,1,3));
			var s = Connection.Load<CourseSelection>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithBetweenCriteriaWithNotCriteria()
		{
			BaseCriteria c = new NotCriteria(new BetweenCriteria("SelectDate", new DateTime(2013,1,2), new DateTime(2013,1,3)));
			var s = Connection.Load<CourseSelection>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

        #endregion

        #region in criteria

		[TestMethod]
		public void LoadWithInCriteria()
		{
			BaseCriteria c = new InCriteria("Id", new int[]{1, 4, 7});
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);

			BaseCriteria c1 = new InCriteria("FirstName", new string[]{"Mary", "Bill", "Ross"});
			var s1 = Connection.Load<Student>(c1);
			Assert.AreEqual(s1.Count() > 0, true);

			// An empty value list must yield zero rows and must not fail.
			var s2 = Connection.Load<Student>(new InCriteria("Id", new int[0]));
			Assert.AreEqual(s2.Count() == 0, true);
		}

		[TestMethod]
		public void LoadWithInCriteriaWithNotCriteria()
		{
			BaseCriteria c = new NotCriteria(new InCriteria("Id", new int[]{1, 4, 7}));
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);

			BaseCriteria c1 = new NotCriteria(new InCriteria("FirstName", new string[]{"Mary", "Bill", "Ross"}));
			var s1 = Connection.Load<Student>(c1);
			Assert.AreEqual(s1.Count() > 0, true);
		}

        #endregion

        #region exists criteria

		[TestMethod]
		public void LoadWithExistsCriteria()
		{
			// The subquery runs over CourseSelection filtered by course code, and the link pairs
			// the loaded student's Id with the selection's Student property.
			BaseCriteria c = new ExistsCriteria(typeof(CourseSelection), 
				new BinaryCriteria("Course.Code", "COMP 102"),
				new ExistsLink[]{new ExistsLink("Id", "Student")});
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithExistsCriteriaWithNotCriteria()
		{
			BaseCriteria c = new NotCriteria(new ExistsCriteria(typeof(CourseSelection), 
				new BinaryCriteria("Course.Code", "COMP 102"),
				new ExistsLink[]{new ExistsLink("Id", "Student")}));
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithExistsCriteriaWithNotLinks()
		{
			// With an empty link list the subquery has no tie to the outer student, yet the load
			// must still run and return rows.
			BaseCriteria c = new ExistsCriteria(typeof(CourseSelection), 
				new BinaryCriteria("Course.Code", "COMP 102"),
				new ExistsLink[]{});
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithExistsCriteriaWithoutInnerCriteria()
		{
			BaseCriteria c = new ExistsCriteria(typeof(CourseSelection), 
				null,
				new ExistsLink[]{new ExistsLink("Id", "Student")});
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

		[TestMethod]
		public void LoadWithExistsCriteriaWithoutInnerCriteriaWithoutLinks()
		{
			// Both inner criteria and links are null, so the existence check reduces to whether
			// any CourseSelection row exists at all.
			BaseCriteria c = new ExistsCriteria(typeof(CourseSelection), null,null);
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);
		}

        #endregion

        #region and or criteria

		[TestMethod]
		public void LoadWithAndCriteria()
		{
			BaseCriteria c = new AndCriteria(
				new BinaryCriteria("LastName", "Geller"),
				new BinaryCriteria("FirstName", "Ross"),
				new BinaryCriteria("StudentId", "300123009"));
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);

			// An AndCriteria built empty and filled through CriteriaList must behave like one
			// built with arguments.
			var built = new AndCriteria();
			built.CriteriaList.Add(new BinaryCriteria("LastName", "Geller"));
			// The nested OrCriteria has no members; the assertion below requires it to add no
			// restriction, leaving only the Geller filter.
			built.CriteriaList.Add(new OrCriteria());
			var s1 = Connection.Load<Student>(built);
			Assert.AreEqual(s1.Count() > 0 && s1.All(item => item.LastName == "Geller"), true);
		}

		[TestMethod]
		public void LoadWithOrCriteria()
		{
			BaseCriteria c = new OrCriteria(
				new BinaryCriteria("LastName", "Geller"),
				new BinaryCriteria("FirstName", "Ross"),
				new BinaryCriteria("StudentId", "300123009"));
			var s = Connection.Load<Student>(c);
			Assert.AreEqual(s.Count() > 0, true);

			var built = new OrCriteria();
			built.CriteriaList.Add(new BinaryCriteria("LastName", "Geller"));
			// The nested empty AndCriteria must not widen the Or to every row, because every
			// result is asserted to be a Geller.
			built.CriteriaList.Add(new AndCriteria());
			var s1 = Connection.Load<Student>(built);
			Assert.AreEqual(s1.Count() > 0 && s1.All(item => item.LastName == "Geller"), true);
		}

        #endregion

        #region save functions

		[TestMethod]
		public void SaveNew()
		{
			var s = new Student{ FirstName = "Test", LastName = "Test",
				Picture = Image.FromFile(IMAGE_PATH)};
			// Saving an entity with no Id inserts it, and Save is expected to write the generated
			// key back into s.Id.
			Connection.Save(s);
			Assert.AreEqual(s.Id > 0, true);

			BaseCriteria c = new AndCriteria(
				new BinaryCriteria("LastName", "Test"),
				new BinaryCriteria("FirstName", "Test"));
			var ss = Connection.Load<Student>(c);
			Assert.AreEqual(ss.Count() > 0, true);
			var nSave = ss.First();
			// The picture read back from the database must not be null, which shows the image
			// column survived the save and the load.
			Assert.AreEqual(nSave.Picture != null, true);
			// Only the Image loaded from disk is disposed here; the reloaded copy stays with
			// nSave.
			s.Picture.Dispose();
		}

		[TestMethod]
		public void SaveExists()
		{
			var cs = Connection.Load<Student>();
			var cc = cs.Count();

			foreach(var s in cs)
			{
				// Each student's Birthday moves forward one day, so every run changes the stored
				// rows; the test only checks identity and counts, not dates.
				s.Birthday = s.Birthday.AddDays(1);
				// Saving an entity that already has an Id must update it rather than insert, which
				// is why the count afterwards must not change.
				Connection.Save(s);
                Assert.AreEqual(s.Id > 0, true);
			}

			var cs1 = Connection.Load<Student>();
			var cc1 = cs1.Count();

			Assert.AreEqual(cc == cc1, true);
		}

        #endregion

        #region delete function

		[TestMethod]
		public void DeleteWithoutCriteria()
		{
			BaseCriteria cr = new BinaryCriteria("FirstName", "Test");
			// SaveNew inserts a Test row and asserts on it, so this test depends on that insert
			// succeeding before it can delete anything.
			SaveNew();
			var cc = Connection.Load<Student>(cr);
			Assert.AreEqual(cc.Count() > 0, true);
			// This overload deletes the given loaded entities instead of evaluating a criteria on
			// the database.
			Connection.Delete<Student>(cc);

			var re = Connection.Load<Student>(cr);
			Assert.AreEqual(re.Count() == 0, true);
		}

		[TestMethod]
		public void DeleteWithCriteria()
		{
			SaveNew();
			BaseCriteria cr = new BinaryCriteria("FirstName", "Test");
			// Deletes every row matching the criteria directly, without loading them first.
			Connection.Delete<Student>(cr);
			var re = Connection.Load<Student>(cr);
			Assert.AreEqual(re.Count() == 0, true);
		}

		#endregion

		#region fluent builders and sql executor

		[TestMethod]
		public void FluentBuilders()
		{
			var s = new Student{ FirstName = "Fluent", LastName = "Test" };
			// The fluent save builder collects entities with Add and writes them on Save,
			// assigning the new Id as the direct Save does.
			Connection.Save<Student>().Add(s).Save();
			Assert.AreEqual(s.Id > 0, true);

			BaseCriteria c = new BinaryCriteria("FirstName", "Fluent");
			var page = Connection.Select<Student>().Where(c).OrderBy(new OrderByProperty("Id")).PageSize(5).PageIndex(0).Load();
			// Single requires exactly one Fluent student, so a row left by an earlier failed run
			// would make this assertion throw.
			Assert.AreEqual(page.Single().Id == s.Id, true);
			Assert.AreEqual(Connection.Select<Student>().Where(c).Count() == 1, true);

			// Removing the row here keeps the Single check above valid on the next run.
			Connection.Delete<Student>().AddCriteria(c).Delete();
			Assert.AreEqual(Connection.Select<Student>().Where(c).Count() == 0, true);
		}

		[TestMethod]
		public void LoadWithSqlExecutor()
		{
			// Column aliases follow a Type__index__Property pattern; the Gender__0__ columns are
			// expected to fill the student's Gender reference.
			var sql = "select s.Id as Student__0__Id, s.FirstName as Student__0__FirstName, s.Gender as Student__0__Gender, " +
				"g.Id as Gender__0__Id, g.Name as Gender__0__Name from Student s left join Gender g on g.Id = s.Gender where s.Id = 9";
			var s = new SqlExecutor(Connection).Load<Student>(sql, null).Single();
			Assert.AreEqual(s.FirstName == "Ross", true);
			Assert.AreEqual(s.Gender.Name == "Male", true);

			// The union returns the same course row twice; cast as signed is a MySQL form, so this
			// query suits that dialect.
			var twice = "select cast(Id as signed) as Course__0__Id, Name as Course__0__Name from Course where Id = 1 " +
				"union all select cast(Id as signed), Name from Course where Id = 1";
			var courses = new SqlExecutor(Connection).Load<Course>(twice, null);
			// Both rows are kept, giving a count of 2, and the two entries carry the same key, so
			// they must compare equal with ==.
			Assert.AreEqual(courses.Count() == 2 && courses.First() == courses.Last(), true);
		}

		#endregion
	}
}
