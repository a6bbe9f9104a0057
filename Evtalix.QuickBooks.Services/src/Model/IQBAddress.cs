namespace Evtalix.QuickBooks.Services.Model {
    
    /// <summary>
    /// Address block with five free-text lines followed by structured fields. The customer model
    /// uses it for both billing and shipping addresses.
    /// </summary>
    public interface IQBAddress {
        
        /// <summary>
        /// Gets or sets the Addr1.
        /// </summary>
        /// <value>
        /// The Addr1.
        /// </value>
        string Addr1 {
            // Each field is a plain string with no length or format rule at this level.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the Addr2.
        /// </summary>
        /// <value>
        /// The Addr2.
        /// </value>
        string Addr2 {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the Addr3.
        /// </summary>
        /// <value>
        /// The Addr3.
        /// </value>
        string Addr3 {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the Addr4.
        /// </summary>
        /// <value>
        /// The Addr4.
        /// </value>
        string Addr4 {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the Addr5.
        /// </summary>
        /// <value>
        /// The Addr5.
        /// </value>
        string Addr5 {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        string Country {
            // Country, City, State and PostalCode are separate from Addr1 to Addr5, so a source
            // address can fill either form.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>
        /// The city.
        /// </value>
        string City {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        string State {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the postal code.
        /// </summary>
        /// <value>
        /// The postal code.
        /// </value>
        string PostalCode {
            get;
            set;
        }
    }
}
