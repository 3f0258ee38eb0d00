/*
 * Links a trimester, a course and a tutor as one persistable record with no value properties of
 * its own. Each of the three references is marked [ForeignKeyAttribute], so it maps to a foreign
 * key to that entity.
 */
using PersistentObject.Common.Attributes;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class Teacher : IdentityKeyEntity
    {
        private Trimester _trimester;
        private Course _course;
        private Tutor _tutor;

        [ForeignKeyAttribute]
        public Trimester Trimester
        {
            get { return _trimester; }
            set { _trimester = value; }
        }
        [ForeignKeyAttribute]
        public Course Course
        {
            get { return _course; }
            set { _course = value; }
        }

        [ForeignKeyAttribute]
        public Tutor Tutor
        {
            get { return _tutor; }
            set { _tutor = value; }
        }
    }
}
