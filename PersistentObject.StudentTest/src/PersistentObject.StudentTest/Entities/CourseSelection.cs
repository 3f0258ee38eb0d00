/*
 * Records one student's selection of a course in a trimester: Student, Course, Trimester and Score
 * are foreign-key references, alongside a selection date and a cancellation flag.
 */
using System;
using PersistentObject.Common.Attributes;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class CourseSelection : IdentityKeyEntity
    {
        [ForeignKeyAttribute]
        public Student Student { get; set; }
        [ForeignKeyAttribute]
        public Course Course { get; set; }
        [ForeignKeyAttribute]
        public Trimester Trimester { get; set; }
        public DateTime SelectDate { get; set; }
        [ForeignKeyAttribute]
        public ScoreLevel Score { get; set; }
        public bool Cancelled { get; set; }
    }
}
