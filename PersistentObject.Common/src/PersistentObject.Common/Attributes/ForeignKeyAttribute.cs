/*
 * Property marker that carries no data; only its presence counts.
 */
using System;

namespace PersistentObject.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute()
        {
        }
    }
}
