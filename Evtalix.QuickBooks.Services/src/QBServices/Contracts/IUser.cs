namespace Evtalix.QuickBooks.Services.QBServices.Contracts {
    
    /// <summary>
    /// Base user interface for data exporter
    /// </summary>
    public interface IUser : IEntity {
        
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        string Email {
            // Email of the user. It sits beside the Name and Id from IEntity.
            get;
            set;
        }
    }
}
