namespace Evtalix.QuickBooks.Services {
    using QBFC12Lib;
    
    /// <summary>
    /// QuickBooks service
    /// </summary>
    public interface IQBService {
        
        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <value>
        /// The session.
        /// </value>
        IQBSession Session { get; }
        
        /// <summary>
        /// Sets the list filter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="query">The query.</param>
        void SetListFilter<T>(ref T query);
    }
}
