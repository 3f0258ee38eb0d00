/*
 * Gender lookup entity holding a full name and an abbreviation.
 */
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class Gender : IdentityKeyEntity
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
    }
}
