namespace PersistentObject.Common.Criteria
{
    /// <summary>
    /// Base of all criteria. A plain instance is never empty, and subclasses override IsEmpty to
    /// report when they hold no condition.
    /// </summary>
    public class BaseCriteria
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCriteria"/> class.
        /// </summary>
        public BaseCriteria()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Gets a value indicating whether the criteria holds no condition.
        /// </summary>
        /// <value><c>true</c> if empty; otherwise, <c>false</c>.</value>
        public virtual bool IsEmpty { get { return false; } }
    }
}
