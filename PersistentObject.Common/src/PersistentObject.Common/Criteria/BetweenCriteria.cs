namespace PersistentObject.Common.Criteria
{
    /// <summary>
    /// Three-operand range test. A is the operand being tested, and B and C are the lower and upper
    /// bounds.
    /// </summary>
    public class BetweenCriteria : BaseCriteria
    {
        #region Public Properties

        /// <value>The A.</value>
        public Operand A { get; private set; }

        /// <value>The B.</value>
        public Operand B { get; private set; }

        /// <value>The C.</value>
        public Operand C { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BetweenCriteria class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="lbound">The lbound.</param>
        /// <param name="ubound">The ubound.</param>
        public BetweenCriteria(string field, object lbound, object ubound)
        {
            this.A = new OperandProperty(field);
            this.B = new OperandValue(lbound);
            this.C = new OperandValue(ubound);
        }

        /// <summary>
        /// Initializes a new instance of the BetweenCriteria class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        public BetweenCriteria(object value, string left, string right)
        {
            // In this reversed form, a constant value is tested against two properties. A holds
            // the value, and B and C hold property operands.
            this.A = new OperandValue(value);
            this.B = new OperandProperty(left);
            this.C = new OperandProperty(right);
        }

        /// <summary>
        /// Initializes a new instance of the BetweenCriteria class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="lbound">The lbound.</param>
        /// <param name="ubound">The ubound.</param>
        public BetweenCriteria(Operand field, Operand lbound, Operand ubound)
        {
            // Operands are stored as given, so any mix of properties and values can be built this
            // way.
            this.A = field;
            this.B = lbound;
            this.C = ubound;
        }
        #endregion Constructors
    }

}
