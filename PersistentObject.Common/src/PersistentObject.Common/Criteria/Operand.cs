using System;
using System.Security.Cryptography;
using System.Text;

namespace PersistentObject.Common.Criteria
{
    /// <summary>
    /// Base of every operand in a criteria expression. Each instance gets its own parameter name
    /// when it is constructed.
    /// </summary>
    public abstract class Operand
    {
        #region Private Fields

        /// <summary>
        /// One hash instance is shared by all operands. Hash objects are not safe for concurrent
        /// use, so every use locks on it.
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string ParameterName { get; internal set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Operand"/> class.
        /// </summary>
        public Operand()
        {
            // A fresh GUID without dashes gives 32 hex characters to hash, so each name is
            // independent of any other operand's.
            string temp = Guid.NewGuid().ToString().Replace("-", "");
            string guid;
            lock (md5)
            {
                // This takes 8 of the 16 hash bytes, starting at offset 4, formatted as "XX-XX-…".
                // After the dashes are removed the name is "P_" plus 16 hex characters, 18
                // characters in all. Distinct names are very likely but not guaranteed.
                guid = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(temp)), 4, 8);
            }
            guid = guid.Replace("-", "");
            this.ParameterName = string.Format("P_{0}", guid);
        }
        #endregion
    }

    /// <summary>
    /// Wraps another operand together with a pattern, which defaults to "{0}". The decorator gets
    /// its own ParameterName, separate from the wrapped operand's.
    /// </summary>
    public class OperandDecorator : Operand
    {
        #region Public Properties

        /// <value>The value.</value>
        public Operand Value { get; private set; }

        /// <value>The pattern.</value>
        public string Pattern { get; private set; }

        /// <summary>
        /// Gets the inner operand property.
        /// </summary>
        /// <value>The inner operand property.</value>
        public OperandProperty InnerOperandProperty { get; private set; }

        /// <summary>
        /// Gets the inner operand value.
        /// </summary>
        /// <value>The inner operand value.</value>
        public OperandValue InnerOperandValue { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OperandDecorator class.
        /// </summary>
        /// <param name="value">The value.</param>
        public OperandDecorator(Operand value)
            : this(value, "{0}")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperandDecorator"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="pattern">The pattern.</param>
        public OperandDecorator(Operand value, string pattern)
        {
            this.Pattern = pattern;
            this.Value = value;
            // Walks down nested decorators to the innermost operand that is not a decorator. At
            // most one of InnerOperandValue and InnerOperandProperty is set. Neither is set when
            // the innermost value is null or some other Operand subtype.
            OperandDecorator d = this;
            while (d != null)
            {
                if (d.Value is OperandDecorator)
                {
                    d = d.Value as OperandDecorator;
                }
                else
                {
                    Operand inner = d.Value;
                    d = null;
                    if (inner is OperandValue)
                    {
                        this.InnerOperandValue = inner as OperandValue;
                    }
                    else if (inner is OperandProperty)
                    {
                        this.InnerOperandProperty = inner as OperandProperty;
                    }
                }
            }
        }

        #endregion Constructors
    }

    public class OperandProperty : Operand
    {
        #region Public Properties

        /// <value>The name of the property.</value>
        public string PropertyName { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OperandProperty class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public OperandProperty(string propertyName)
        {
            this.PropertyName = propertyName;
        }
        #endregion Constructors
    }

    public class OperandValue : Operand
    {
        #region Public Properties

        /// <value>The value.</value>
        public object Value { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OperandValue class.
        /// </summary>
        /// <param name="value">The value.</param>
        public OperandValue(object value)
        {
            this.Value = value;
        }
        #endregion Constructors

    }
}
