namespace Evtalix.QuickBooks.Services.SessionFramework {
    /// <summary>
    /// Application edition
    /// </summary>
    public enum ENEdition {
        
        /// <summary>
        /// United States edition
        /// </summary>
        edUS = 0,
        
        /// <summary>
        /// Canadian editio
        /// </summary>
        edCA = 1,
        
        /// <summary>
        /// United Kingdom edition
        /// </summary>
        edUK = 2,
    }
}
