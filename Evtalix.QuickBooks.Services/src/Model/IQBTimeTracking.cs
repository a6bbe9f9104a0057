namespace Evtalix.QuickBooks.Services.Model {
    using System;
    
    
    /// <summary>
    /// TimeTracking
    /// </summary>
    public interface IQBTimeTracking : IQBObject {
        
        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        string Notes {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is billable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is billable; otherwise, <c>false</c>.
        /// </value>
        bool IsBillable {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the employee.
        /// </summary>
        /// <value>
        /// The employee.
        /// </value>
        IQBEmployee Employee {
            // Employee the time is recorded for.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the job.
        /// </summary>
        /// <value>
        /// The job.
        /// </value>
        IQBJob Job {
            // Customer job the time is charged to.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the item service.
        /// </summary>
        /// <value>
        /// The item service.
        /// </value>
        IQBItem ItemService {
            // Service item the time is booked under.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        TimeSpan Duration {
            // Length of the time entry.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        new QBObjectStatus Status {
            // Hides IQBObject.Status with new. Access through IQBObject reaches the other member,
            // so an implementation must return the same value from both.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the time created.
        /// </summary>
        /// <value>
        /// The time created.
        /// </value>
        new DateTime TimeCreated {
            // Also hides the base TimeCreated, with the same need to keep both members in
            // agreement.
            get;
            set;
        }
    }
}
