namespace Evtalix.QuickBooks.Services.Model {
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Customer job. It is both IComparable and IComparer, so one instance can order jobs and also
    /// act as the comparer for a sort.
    /// </summary>
    public interface IQBJob : IQBObject, IComparable<IQBJob>, 
        IComparer<IQBJob> {
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        IQBJob Parent {
            // Parent job. Null stands for a top-level job.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the child job.
        /// </summary>
        /// <value>
        /// The child job.
        /// </value>
        IQBJob ChildJob {
            // Child job. Nothing here keeps it consistent with Parent.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the customer.
        /// </summary>
        /// <value>
        /// The customer.
        /// </value>
        IQBCustomer Customer {
            // Customer that owns the job.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>
        /// The start date.
        /// </value>
        DateTime? StartDate {
            // Start and end dates are nullable, and no ordering between them is enforced.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>
        /// The end date.
        /// </value>
        DateTime? EndDate {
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
        /// Gets or sets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        string FullName {
            // Full name, redeclared here alongside the one in IQBObject.
            get;
            set;
        }

        /// <summary>
        /// Gets the leveled name.
        /// </summary>
        /// <value>
        /// The leveled name.
        /// </value>
        string LeveledName { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is customer job.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is customer job; otherwise, <c>false</c>.
        /// </value>
        bool IsCustomerJob { get; }
    }
}
