namespace Evtalix.QuickBooks.Services.QBServices.Contracts {
    
    
    /// <summary>
    /// Customer from the time-tracking system. The contact fields map onto IQBCustomer, and the
    /// address fields onto IQBAddress.
    /// </summary>
    public interface ICustomer : IEntity {
        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        string Email {
            // Email has no field on IQBCustomer, so it isn't carried across by name.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        /// <value>
        /// The phone.
        /// </value>
        string Phone {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the alt phone.
        /// </summary>
        /// <value>
        /// The alt phone.
        /// </value>
        string AltPhone {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the fax.
        /// </summary>
        /// <value>
        /// The fax.
        /// </value>
        string Fax {
            get;
            set;
        }
        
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
        /// Gets or sets the address1.
        /// </summary>
        /// <value>
        /// The address1.
        /// </value>
        string Address1 {
            // Only two address lines exist here, against Addr1 to Addr5 on IQBAddress.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the address2.
        /// </summary>
        /// <value>
        /// The address2.
        /// </value>
        string Address2 {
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
            // Country, State, City and PostalCode correspond by name to fields on IQBAddress.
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
