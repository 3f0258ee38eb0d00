/*
 * Abstract base class that gives derived entities an integer Id property marked as their key.
 */
using PersistentObject.Common.Attributes;

namespace PersistentObject.SqlServer2008R2
{
    [NonPersist]
    public abstract class IdentityKeyEntity
    {
        [Key(true)]
        public int Id { get; set; }
    }
}
