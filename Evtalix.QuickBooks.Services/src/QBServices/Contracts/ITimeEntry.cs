namespace Evtalix.QuickBooks.Services.QBServices.Contracts {
    using System;
    
    
    /// <summary>
    /// Time entry
    /// </summary>
    public interface ITimeEntry : IEntity {
        
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        IUser User {
            // User who recorded the time.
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
            // Length of the entry as a TimeSpan.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the entry date.
        /// </summary>
        /// <value>
        /// The entry date.
        /// </value>
        DateTime EntryDate {
            // Day the time was recorded for.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ITimeEntry"/> is billing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if billing; otherwise, <c>false</c>.
        /// </value>
        bool Billable {
            // Billable flag that sets IQBTimeTracking.IsBillable.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the task.
        /// </summary>
        /// <value>
        /// The task.
        /// </value>
        ITask Task {
            // Task the time was logged against. It leads through Project to Customer.
            get;
            set;
        }
    }
}
