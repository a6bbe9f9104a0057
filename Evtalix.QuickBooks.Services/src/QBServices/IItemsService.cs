namespace Evtalix.QuickBooks.Services.QBServices {
    using Evtalix.QuickBooks.Services.Model;
    using System.Collections.Generic;
    using Evtalix.QuickBooks.Services.SessionFramework;
    
    
    /// <summary>
    /// QuickBooks Items Service
    /// </summary>
    public interface IItemsService {
        
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBItem> GetItems();
        
        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="itemFullName">Full name of the item.</param>
        /// <returns></returns>
        Model.IQBItem GetItem(string itemFullName);
        
        /// <summary>
        /// Gets the or create item.
        /// </summary>
        /// <param name="itemFullName">Full name of the item.</param>
        /// <returns></returns>
        Model.IQBItem GetOrCreateItem(string itemFullName);
        
        /// <summary>
        /// Creates the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        Model.IQBItem CreateItem(Model.IQBItem item);
    }
}
