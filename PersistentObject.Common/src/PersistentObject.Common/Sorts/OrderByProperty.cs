/*
 * Holds one ordering term: a property name and a direction that defaults to ascending.
 */
using System;

namespace PersistentObject.Common.Sorts
{
    public class OrderByProperty : OrderBy
    {
        public string PropertyName { get; private set; }
        public OrderByType Type { get; private set; }

        #region [Helper Members]

        public string Decoration { get; set; }

        #endregion

        public OrderByProperty(string propertyName)
            : this(propertyName, OrderByType.ASC)
        {
            
        }

        public OrderByProperty(string propertyName, OrderByType type)            
        {
            this.PropertyName = propertyName;
            this.Type = type;
            // Read as a composite format string, "{0}" yields its argument unchanged.
            this.Decoration = "{0}";
        }
    }
}
