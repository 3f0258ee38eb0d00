namespace PersistentObject.Common
{
    /// <summary>
    /// Pairs a connection string with the dialect used for it. The constructor stores both as
    /// given, without checks, and both stay settable afterwards.
    /// </summary>
    public class ConnectionConfig
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionConfig"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="dialect">The dialect.</param>
        public ConnectionConfig(string connectionString, BaseDialect dialect)
        {
            this.ConnectionString = connectionString;
            this.Dialect = dialect;
        }

        #endregion Constructors

        #region Instance Properties

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the dialect.
        /// </summary>
        /// <value>The dialect.</value>
        public BaseDialect Dialect { get; set; }

        #endregion Instance Properties
    }
}
