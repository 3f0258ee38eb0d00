using System;

namespace PersistentObject.Common.Criteria
{
    /// <summary>
    /// Describes an existence test against InnerType. InnerCriteria filters the inner rows, and
    /// each of the Links pairs a main-table property with an inner-table property.
    /// </summary>
    public class ExistsCriteria : BaseCriteria
    {
        #region Public Properties

        /// <summary>
        /// Gets the type of the inner.
        /// </summary>
        /// <value>The type of the inner.</value>
        public Type InnerType { get; private set; }


        /// <summary>
        /// Gets the inner criteria.
        /// </summary>
        /// <value>The inner criteria.</value>
        public BaseCriteria InnerCriteria { get; private set; }

        /// <summary>
        /// Gets the links.
        /// </summary>
        /// <value>The links.</value>
        public ExistsLink[] Links { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistsCriteria"/> class.
        /// </summary>
        /// <param name="innerType">Type of the inner.</param>
        /// <param name="innerCriteria">The inner criteria.</param>
        /// <param name="links">The links.</param>
        public ExistsCriteria(Type innerType, BaseCriteria innerCriteria, ExistsLink[] links)
        {
            this.InnerType = innerType;
            this.InnerCriteria = innerCriteria;
            // The caller's array reference is stored, not a copy, so later changes to its elements
            // show through here.
            this.Links = links;
        }

        #endregion Constructors
    }

    /// <summary>
    /// A single join pair that matches a property on the main table with one on the inner table.
    /// </summary>
    public class ExistsLink
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the main table property.
        /// </summary>
        /// <value>The main table property.</value>
        public string MainTableProperty { get; set; }

        /// <summary>
        /// Gets or sets the inner table property.
        /// </summary>
        /// <value>The inner table property.</value>
        public string InnerTableProperty { get; set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistsLink"/> class.
        /// </summary>
        /// <param name="mainTableProperty">The main table property.</param>
        /// <param name="innerTableProperty">The inner table property.</param>
        public ExistsLink(string mainTableProperty, string innerTableProperty)
        {
            this.MainTableProperty = mainTableProperty;
            this.InnerTableProperty = innerTableProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExistsLink"/> class.
        /// </summary>
        /// <param name="tuple">The tuple.</param>
        public ExistsLink(Tuple<string, string> tuple)
        {
            // Item1 is read as the main-table property and Item2 as the inner-table one. A null
            // tuple throws here.
            this.MainTableProperty = tuple.Item1;
            this.InnerTableProperty = tuple.Item2;
        }
        #endregion
    }
}
