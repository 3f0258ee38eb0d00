/*
 * Holds one property operand to be tested for null, built either from a field name or from a given
 * operand.
 */
namespace PersistentObject.Common.Criteria
{
    public class NullCriteria : BaseCriteria
    {
        #region Public Properties

        /// <value>The property.</value>
        public OperandProperty Property { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NullCriteria class.
        /// </summary>
        public NullCriteria(string field)
        {
            // The new OperandProperty gets its own generated parameter name.
            this.Property = new OperandProperty(field);
        }

        public NullCriteria(OperandProperty property)
        {
            this.Property = property;
        }
        #endregion Constructors
    }
}
