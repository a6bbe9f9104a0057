namespace Evtalix.QuickBooks.Services {
    using System;
    using Evtalix.QuickBooks.Services.SessionFramework;
    using QBFC12Lib;
    
    /// <summary>
    /// Common QuickBooks settings
    /// </summary>
    public interface IQBSettings {
        
        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        string AppName { get; set; }
        
        /// <summary>
        /// Gets or sets the application id.
        /// </summary>
        /// <value>
        /// The application id.
        /// </value>
        string AppId { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is launch UI.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is launch UI; otherwise, <c>false</c>.
        /// </value>
        bool IsLaunchUI { get; }
        
        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        /// <value>
        /// The type of the connection.
        /// </value>
        ENConnectionType ConnectionType { get; set; }
        
        /// <summary>
        /// Gets or sets the session mode.
        /// </summary>
        /// <value>
        /// The session mode.
        /// </value>
        ENOpenMode SessionMode { get; set; }
        
        /// <summary>
        /// Gets or sets the edition.
        /// </summary>
        /// <value>
        /// The edition.
        /// </value>
        ENEdition Edition { get; set; }
        
        /// <summary>
        /// Gets or sets the personal data pref.
        /// </summary>
        /// <value>
        /// The personal data pref.
        /// </value>
        ENPersonalDataPrefType PersonalDataPref { get; set; }
        
        /// <summary>
        /// Gets or sets the unattended mode pref.
        /// </summary>
        /// <value>
        /// The unattended mode pref.
        /// </value>
        ENUnattendedModePrefType UnattendedModePref { get; set; }
        
        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        /// <value>
        /// The timeout.
        /// </value>
        TimeSpan Timeout { get; set; }
        
        /// <summary>
        /// Gets or sets the qb file.
        /// </summary>
        /// <value>
        /// The qb file.
        /// </value>
        string QBFile { get; set; }
        
        /// <summary>
        /// Sets the is launch UI.
        /// </summary>
        /// <param name="isLaunchUI">if set to <c>true</c> [is launch UI].</param>
        void SetIsLaunchUI(bool isLaunchUI);
    }
}
