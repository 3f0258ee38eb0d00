/*
 * Tutor entity with first and last names plus two related entities, Gender and TutorLevel, each
 * marked with the ForeignKey attribute.
 */
using PersistentObject.Common.Attributes;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class Tutor : IdentityKeyEntity
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [ForeignKey]
        public Gender Gender { get; set; }
        [ForeignKey]
        public TutorLevel TutorLevel { get; set; }
    }
}
