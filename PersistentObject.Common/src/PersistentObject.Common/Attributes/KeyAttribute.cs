/*
 * Property marker with one IsIdentity flag: true with the parameterless constructor, otherwise
 * whatever value is passed.
 */
using System;

namespace PersistentObject.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        private bool _IsIdentity;

        public KeyAttribute()
        {
            IsIdentity = true;
        }

        public KeyAttribute(bool isIdentity)
        {
            IsIdentity = isIdentity;
        }

        public bool IsIdentity { get { return _IsIdentity; } set { _IsIdentity = value; } }
    }
}
