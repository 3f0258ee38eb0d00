using System.Collections;
using System.Collections.Generic;

namespace PersistentObject.Common.Criteria
{
    public class InCriteria : BaseCriteria
    {
        #region Public Properties

        /// <value>The field.</value>
        public OperandProperty Field { get; private set; }

        /// <value>The values.</value>
        public IList<Operand> Values { get; private set; }

        #endregion Public Properties
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the InCriteria class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="values">The values.</param>
        public InCriteria(string propertyName, IEnumerable values)
        {
            this.Field = new OperandProperty(propertyName);
            this.Values = new List<Operand>();
            // Each element becomes a constant operand in enumeration order. Duplicates are kept,
            // an empty sequence gives an empty list, and a null sequence throws.
            foreach (var value in values)
            {
                Values.Add(new OperandValue(value));
            }
        }

        #endregion Constructors
    }
}
