namespace PersistentObject.Common.Criteria
{
    using System.Collections.Generic;

    /// <summary>
    /// A conjunction of child criteria. An empty list counts as empty, since TrueForAll over no
    /// items returns true.
    /// </summary>
    public class AndCriteria : BaseCriteria
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the criteria list.
        /// </summary>
        /// <value>The criteria list.</value>
        public List<BaseCriteria> CriteriaList { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AndCriteria"/> class.
        /// </summary>
        public AndCriteria()
        {
            CriteriaList = new List<BaseCriteria>();
        }

        /// <summary>
        /// Initializes a new instance of the AndCriteria class.
        /// </summary>
        /// <param name="first">The first.</param>
        public AndCriteria(BaseCriteria first)
        {
            CriteriaList = new List<BaseCriteria>();
            // Null arguments are skipped, so new AndCriteria(a, null) holds one entry.
            if (first != null)
            {
                CriteriaList.Add(first);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AndCriteria class.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        public AndCriteria(BaseCriteria first, BaseCriteria second)
        {
            CriteriaList = new List<BaseCriteria>();
            if (first != null)
            {
                CriteriaList.Add(first);
            }

            if (second != null)
            {
                CriteriaList.Add(second);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AndCriteria class.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <param name="third">The third.</param>
        public AndCriteria(BaseCriteria first, BaseCriteria second, BaseCriteria third)
            : this(first, second)
        {
            // Each larger constructor chains to the next smaller one. The list keeps argument
            // order, first to fifth, and each null is dropped on its own.
            if (third != null)
            {
                CriteriaList.Add(third);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AndCriteria class.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <param name="third">The third.</param>
        /// <param name="fourth">The fourth.</param>
        public AndCriteria(BaseCriteria first, BaseCriteria second, BaseCriteria third, BaseCriteria fourth)
            : this(first, second, third)
        {
            if (fourth != null)
            {
                CriteriaList.Add(fourth);
            }
        }

        /// <summary>
        /// Initializes a new instance of the AndCriteria class.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <param name="third">The third.</param>
        /// <param name="fourth">The fourth.</param>
        /// <param name="fifth">The fifth.</param>
        public AndCriteria(BaseCriteria first, BaseCriteria second, BaseCriteria third, BaseCriteria fourth, BaseCriteria fifth)
            : this(first, second, third, fourth)
        {
            if (fifth != null)
            {
                CriteriaList.Add(fifth);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AndCriteria"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public AndCriteria(IEnumerable<BaseCriteria> collection)
        {
            CriteriaList = new List<BaseCriteria>();
            // Unlike the fixed-arity constructors, this one keeps nulls from the collection, and
            // IsEmpty treats them as empty. A null collection makes AddRange throw
            // ArgumentNullException.
            CriteriaList.AddRange(collection);
        }
        #endregion Constructors

        /// <summary>
        /// Gets a value indicating whether no criteria in the list holds a condition.
        /// </summary>
        /// <value><c>true</c> if empty; otherwise, <c>false</c>.</value>
        public override bool IsEmpty { get { return CriteriaList.TrueForAll(item => item == null || item.IsEmpty); } }
    }
}
