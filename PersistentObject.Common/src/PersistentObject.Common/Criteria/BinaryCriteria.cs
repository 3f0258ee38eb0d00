using System;

namespace PersistentObject.Common.Criteria
{
    /// <summary>
    /// Compares Left with Right using Comparison. In these constructors a string argument is always
    /// a property name. An argument typed as object is always wrapped as a constant value, even
    /// when it is an Operand at run time.
    /// </summary>
    public class BinaryCriteria : BaseCriteria
    {
        #region Public Properties

        /// <value>The left.</value>
        public Operand Left { get; private set; }

        /// <value>The right.</value>
        public Operand Right { get; private set; }

        /// <value>The comparison.</value>
        public BinaryComparison Comparison { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BinaryCriteria class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        public BinaryCriteria(string left, object right)
        {
            this.Left = new OperandProperty(left);
            this.Right = new OperandValue(right);
            // Overloads without a comparison argument default to Equal.
            this.Comparison = BinaryComparison.Equal;
        }

        /// <summary>
        /// Initializes a new instance of the BinaryCriteria class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <param name="comparison">The comparison.</param>
        public BinaryCriteria(string left, object right, BinaryComparison comparison)
        {
            this.Left = new OperandProperty(left);
            this.Right = new OperandValue(right);
            this.Comparison = comparison;
        }

        /// <summary>
        /// Initializes a new instance of the BinaryCriteria class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        public BinaryCriteria(Operand left, object right)
        {
            this.Left = left;
            this.Right = new OperandValue(right);
            this.Comparison = BinaryComparison.Equal;
        }

        /// <summary>
        /// Initializes a new instance of the BinaryCriteria class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <param name="comparison">The comparison.</param>
        public BinaryCriteria(Operand left, object right, BinaryComparison comparison)
        {
            this.Left = left;
            this.Right = new OperandValue(right);
            this.Comparison = comparison;
        }

        /// <summary>
        /// Taking an Operand on the right lets a property be compared with another property rather
        /// than with a constant.
        /// </summary>
        public BinaryCriteria(string left, Operand right)
        {
            this.Left = new OperandProperty(left);
            this.Right = right;
            this.Comparison = BinaryComparison.Equal;
        }

        /// <summary>
        /// Initializes a new instance of the BinaryCriteria class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <param name="comparison">The comparison.</param>
        public BinaryCriteria(string left, Operand right, BinaryComparison comparison)
        {
            this.Left = new OperandProperty(left);
            this.Right = right;
            this.Comparison = comparison;
        }

        /// <summary>
        /// Initializes a new instance of the BinaryCriteria class.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <param name="comparison">The comparison.</param>
        public BinaryCriteria(Operand left, Operand right, BinaryComparison comparison)
        {
            // Both operands are used as passed, with nothing wrapped or checked.
            this.Left = left;
            this.Right = right;
            this.Comparison = comparison;
        }

        #endregion Constructors
    }
}
