namespace Evtalix.QuickBooks.Services.Model {
    using System;
    
    
    /// <summary>
    /// QuickBooks object
    /// </summary>
    public interface IQBObject {
        
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        QBObjectStatus Status {
            // Tracks where the object stands in an export, such as New, Created or Error.
            // StatusReason holds the text behind it.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the status reason.
        /// </summary>
        /// <value>
        /// The status reason.
        /// </value>
        string StatusReason {
            // Explanation for Status, such as an error message.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the list id.
        /// </summary>
        /// <value>
        /// The list id.
        /// </value>
        string ListId {
            // Identifier assigned by the accounting file. It is set for objects that already exist
            // there.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the edit sequence.
        /// </summary>
        /// <value>
        /// The edit sequence.
        /// </value>
        string EditSequence {
            // Version stamp from the accounting file for the object's current state.
            get;
            set;
        }
        
        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        string Type {
            // Read-only label for the object type.
            get;
        }
        
        /// <summary>
        /// Gets or sets the time created.
        /// </summary>
        /// <value>
        /// The time created.
        /// </value>
        DateTime TimeCreated {
            // Creation and modification times of the record.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the time modified.
        /// </summary>
        /// <value>
        /// The time modified.
        /// </value>
        DateTime TimeModified {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the external unique id
        /// </summary>
        Guid ExternalGuid { get; set; }

        /// <summary>
        /// Gets the name of the customer.
        /// </summary>
        /// <value>
        /// The name of the customer.
        /// </value>
        string CustomerName { get; }

        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        /// <value>
        /// The name of the object.
        /// </value>
        string ObjectName { get; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        string FullName { get; set; }
    }
    
    /// <summary>
    /// Object statuses
    /// </summary>
    public enum QBObjectStatus {
        /// <summary>
        /// This object is already exists in QuickBooks
        /// </summary>
        Exists = 0,
        /// <summary>
        /// This object is new
        /// </summary>
        New = 1,
        /// <summary>
        /// This object is created successfully in QuickBooks
        /// </summary>
        Created = 2,
        /// <summary>
        /// Error when creating object in QuickBooks
        /// </summary>
        Error = 3,
        /// <summary>
        /// Skip creating this object
        /// </summary>
        Skip = 4,
        /// <summary>
        /// Canceled
        /// </summary>
        Canceled = 5,
        /// <summary>
        /// Undefined status
        /// </summary>
        Undefined = 6,
        /// <summary>
        /// Not supported
        /// </summary>
        NotSupported = 7,
        /// <summary>
        /// Update
        /// </summary>
        Update = 8,
        /// <summary>
        /// Updated
        /// </summary>
        Updated = 9,
        /// <summary>
        /// Successfully
        /// </summary>
        Successfully = 10,
    }
}
