/*
 * Runs the shared BaseOrmTest suite against Oracle 11g R2 and adds a test for renamed tables and
 * columns. The tutor class maps to table TUTOR, and its Tutor property maps to column TUTOR. It is
 * keyed by a GUID string that the constructor generates. The test saves one tutor, reloads it by
 * that GUID and deletes it.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PersistentObject.Common;
using PersistentObject.Common.Attributes;
using PersistentObject.Common.Criteria;
using PersistentObject.Oracle11GR2;

namespace PersistentObject.StudentTest
{
    [TestClass]
    public class OrmTestInOracle11GR2 : BaseOrmTest
    {
        private static BaseDialect dialect = new Oracle11GR2Dialect();

        public override BaseDialect Dialect
        {
            get { return dialect;}
        }

        public override string ConfigName
        {
            get { return "StudentsOracle"; }
        }

        [TestMethod]
        public void TestColumnRenaming()
        {
            var tutor = new tutor() {Tutor = "Test"};
            Connection.Save(tutor);

            // The GUID is known before Save, so it can be used to query back the same row.
            var tutors = Connection.Load<tutor>(new BinaryCriteria("GUID", tutor.GUID));
            var tutor2 = tutors.First();
            Assert.AreEqual(tutor2.Tutor == "Test", true);
            Assert.AreEqual(string.IsNullOrEmpty(tutor2.GUID), false);
            Connection.Delete(tutor2);
        }
    }

    [Persist("TUTOR")]
    public class tutor
    {
        #region Properties
        [Key(false)]
        public string GUID { get; set; }

        [Persist("TUTOR")]
        public string Tutor { get; set; }
        #endregion

        public tutor()
        {
            GUID = System.Guid.NewGuid().ToString();
        }
    }
}
