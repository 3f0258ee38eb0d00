namespace PersistentObject.Common.Criteria
{
    /// <summary>
    /// Negates HostedCriteria, which may be any BaseCriteria, including another NotCriteria.
    /// </summary>
    public class NotCriteria : BaseCriteria
    {
        #region Public Properties

        /// <value>The hosted criteria.</value>
        public BaseCriteria HostedCriteria { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the NotCriteria class.
        /// </summary>
        public NotCriteria(BaseCriteria hostedCriteria)
        {
            this.HostedCriteria = hostedCriteria;
        }

        #endregion Constructors
    }
}
