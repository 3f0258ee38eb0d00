/*
 * Property marker with two independent flags, Load and Save, both true unless set otherwise in the
 * attribute usage.
 */
using System;

namespace PersistentObject.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DbAccessAttribute : Attribute
    {
        private bool _Load;
        private bool _Save;

        public DbAccessAttribute()
        {
            Load = true;
            Save = true;
        }

        public bool Load { get { return _Load; } set { _Load = value; } }

        public bool Save { get { return _Save; } set { _Save = value; } }
    }
}
