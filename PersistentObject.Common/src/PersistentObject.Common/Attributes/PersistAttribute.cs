/*
 * Carries one Name for a class or property, set only through the constructor and not checked, so
 * it may be null or empty.
 */
using System;

namespace PersistentObject.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = false)]
    public class PersistAttribute : Attribute
    {
        private string _Name;

        public string Name { get { return _Name; } private set { _Name = value; } }

        public PersistAttribute(string name)
        {
            Name = name;
        }
    }
}
