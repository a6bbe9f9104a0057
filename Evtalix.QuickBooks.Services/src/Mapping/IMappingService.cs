namespace Evtalix.QuickBooks.Services.Mapping {
    using Evtalix.QuickBooks.Services.QBServices.Contracts;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    
    /// <summary>
    /// Links entities from the time-tracking system to names in the accounting file. Entities are
    /// keyed by MappingItemObjectType and the entity's integer Id.
    /// </summary>
    public interface IMappingService {
        
        /// <summary>
        /// Gets the mapping items.
        /// </summary>
        /// <value>
        /// The mapping items.
        /// </value>
        System.Collections.Generic.IList<MappingItem> MappingItems { get; }
        
        /// <summary>
        /// Saves this instance.
        /// </summary>
        void Save();
        
        /// <summary>
        /// Gets the mapping item value.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        string GetMappingItemValue(IEntity entity);
        
        /// <summary>
        /// Gets the mapping item value.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        string GetMappingItemValue(MappingItemObjectType type, int key);
        
        /// <summary>
        /// Gets the mapping item.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        MappingItem GetMappingItem(IEntity entity);
        
        /// <summary>
        /// Gets the mapping item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        MappingItem GetMappingItem(MappingItemObjectType type, int key);
        
        /// <summary>
        /// Gets the default mapping item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        MappingItem GetDefaultMappingItem(MappingItemObjectType type);
        
        /// <summary>
        /// Adds the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="value">The value.</param>
        void Add(IEntity entity, string value);
        
        /// <summary>
        /// Removes the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        void Remove(IEntity entity);
    }
    
    /// <summary>
    /// Types of mapping items
    /// </summary>
    [Serializable()]
    public enum MappingItemObjectType {
        
        /// <summary>
        /// Each Description text is the display label for the member.
        /// </summary>
        [Description("Customers")]
        Customers = 0,
        
        [Description("Projects")]
        Projects = 1,
        
        [Description("Tasks")]
        Tasks = 2,
        
        [Description("Users")]
        Users = 3,
        
        /// <summary>
        /// The label is spelled exactly as the member name, so the two stay matched.
        /// </summary>
        [Description("TimeEntres")]
        TimeEntres = 4,
    }
}
