namespace Evtalix.QuickBooks.Services.QBServices.Contracts {
    
    /// <summary>
    /// Base interface for any entity
    /// </summary>
    public interface IEntity {
        
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        int Id {
            // Integer key used by the mapping service together with MappingItemObjectType to find
            // a mapped value.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name {
            // Display name of the entity.
            get;
            set;
        }
    }
}
