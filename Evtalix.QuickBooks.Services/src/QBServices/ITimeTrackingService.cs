namespace Evtalix.QuickBooks.Services.QBServices {
    using Evtalix.QuickBooks.Services.Model;
    using Evtalix.QuickBooks.Services.QBServices.Contracts;
    using System;
    using System.Collections.Generic;
    using QBFC12Lib;
    
    
    /// <summary>
    /// QuickBooks TimeTracking service
    /// </summary>
    public interface ITimeTrackingService {
        
        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBTimeTracking> GetTimeEntries();
        
        /// <summary>
        /// Gets the count of time entries.
        /// </summary>
        /// <returns></returns>
        int GetCountOfTimeEntries();
        
        /// <summary>
        /// Creates the time tracking.
        /// </summary>
        /// <param name="employee">The employee.</param>
        /// <param name="job">The job.</param>
        /// <param name="itemService">The item service.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="description">The description.</param>
        /// <param name="isBillable">if set to <c>true</c> [is billable].</param>
        /// <returns></returns>
        Model.IQBTimeTracking CreateTimeTracking(Model.IQBEmployee employee, Model.IQBJob job, Model.IQBItem itemService, TimeSpan duration, string description, bool isBillable);

        /// <summary>
        /// Creates the specified time tracking.
        /// </summary>
        /// <param name="timeTracking">The time tracking.</param>
        void Create(Model.IQBTimeTracking timeTracking);
    }
}
