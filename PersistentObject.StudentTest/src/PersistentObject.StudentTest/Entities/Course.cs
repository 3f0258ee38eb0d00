/*
 * Course entity holding name, code and description text, keyed through IdentityKeyEntity.
 */
using PersistentObject.SqlServer2012;

namespace PersistentObject.StudentTest.Entities
{
    public class Course : IdentityKeyEntity
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
