namespace Evtalix.QuickBooks.Services {
    using System;
    using System.ComponentModel;
    
    /// <summary>
    /// QuickBooks client specific settings
    /// </summary>
    public interface IQBClientSettings : INotifyPropertyChanged {
        
        /// <summary>
        /// Qb file
        /// </summary>
        /// <value>
        /// The qb file.
        /// </value>
        string QBFile { get; set; }
        
        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>
        /// The timeout.
        /// </value>
        TimeSpan Timeout { get; set; }
    }
}
