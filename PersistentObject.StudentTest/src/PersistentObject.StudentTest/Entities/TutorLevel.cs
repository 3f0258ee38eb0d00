/*
 * Tutor level entity with a name and abbreviation, referenced by the ForeignKey-marked TutorLevel
 * property of Tutor.
 */
using PersistentObject.Common.Attributes;
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class TutorLevel : IdentityKeyEntity
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
    }
}
