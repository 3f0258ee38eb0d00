/*
 * Data-free marker for classes or properties; Inherited = false keeps derived classes from
 * inheriting it.
 */
using System;

namespace PersistentObject.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = false)]
    public class NonPersistAttribute : Attribute
    {
        public NonPersistAttribute()
        {
        }
    }
}
