using PersistentObject.Common.Attributes;

namespace PersistentObject.SqlServer2012
{
    /// <summary>
    /// This feature is only available for .Net Framework 4.5 or later
    /// </summary>
    [NonPersist]
    public abstract class IdentityKeyEntity
    {
        /// <summary>
        /// Every derived entity shares this int Id, with its Key attribute.
        /// </summary>
        [Key(true)]
        public int Id { get; set; }
    }
}
