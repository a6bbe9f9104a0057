namespace Evtalix.QuickBooks.Services {
    using Evtalix.QuickBooks.Services.Properties;
    using System;
    
    /// <summary>
    /// Settings manager for QuickBooks client
    /// </summary>
    public interface IQBSettingsManager {
        
        /// <summary>
        /// Loads the qb settings.
        /// </summary>
        /// <returns></returns>
        IQBClientSettings LoadQBSettings();
        
        /// <summary>
        /// Persists the given settings. Subscribers to Updated can react to the change.
        /// </summary>
        void SaveSettings(IQBClientSettings settings);
        
        /// <summary>
        /// Gets the updated.
        /// </summary>
        /// <value>
        /// The updated.
        /// </value>
        IObservable<IQBClientSettings> Updated { get; }
    }
}
