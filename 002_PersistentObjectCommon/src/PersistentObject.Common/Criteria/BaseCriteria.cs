namespace PersistentObject.Common.Criteria
{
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
    }
}
