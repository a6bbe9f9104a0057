namespace Evtalix.QuickBooks.Services.Model {
    
    
    /// <summary>
    /// Customer as held in the accounting file. Job links it to a customer-job, and Status records
    /// the outcome of an export.
    /// </summary>
    public interface IQBCustomer : IQBObject {
        
        /// <summary>
        /// Gets or sets the name of the QB object.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name {
            // Name redeclares the name for customers. IQBObject also exposes ObjectName and
            // CustomerName.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bill address.
        /// </summary>
        /// <value>
        /// The bill address.
        /// </value>
        IQBAddress BillAddress { get; set; }
        
        /// <summary>
        /// Gets or sets the ship address.
        /// </summary>
        /// <value>
        /// The ship address.
        /// </value>
        IQBAddress ShipAddress { get; set; }
        
        /// <summary>
        /// Gets or sets the job.
        /// </summary>
        /// <value>
        /// The job.
        /// </value>
        IQBJob Job { get; set; }
        
        /// <summary>
        /// Gets or sets the currency.
        /// </summary>
        /// <value>
        /// The currency.
        /// </value>
        string Currency { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>
        /// The name of the company.
        /// </value>
        string CompanyName { get; set; }
        
        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        /// <value>
        /// The phone.
        /// </value>
        string Phone { get; set; }
        
        /// <summary>
        /// Gets or sets the alt phone.
        /// </summary>
        /// <value>
        /// The alt phone.
        /// </value>
        string AltPhone { get; set; }
        
        /// <summary>
        /// Gets or sets the fax.
        /// </summary>
        /// <value>
        /// The fax.
        /// </value>
        string Fax { get; set; }
        
        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        string Notes { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        bool IsActive { get; set; }
        
        /// <summary>
        /// Gets or sets the contact.
        /// </summary>
        /// <value>
        /// The contact.
        /// </value>
        string Contact { get; set; }
    }
}
