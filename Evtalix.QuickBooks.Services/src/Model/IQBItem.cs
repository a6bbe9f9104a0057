namespace Evtalix.QuickBooks.Services.Model {
    
    
    /// <summary>
    /// Item, such as a service, used on time entries. Parent and FullName describe where it sits in
    /// the item hierarchy.
    /// </summary>
    public interface IQBItem : IQBObject {
        
        /// <summary>
        /// Gets or sets the name of the QB object.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name {
            // Name is the item's own name. FullName, declared below, can include parent names.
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
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        bool IsActive {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        IQBItem Parent {
            // Null stands for a top-level item. Nothing here prevents a cycle.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the account.
        /// </summary>
        /// <value>
        /// The account.
        /// </value>
        IQBAccount Account {
            // Account linked to the item, using the IQBAccount model and its own AccountType
            // numbering.
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>
        /// The type of the item.
        /// </value>
        QBItemType ItemType {
            // QBItemType has its own numbering starting at Service = 0, so values can't be cast to
            // other item enums.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>
        /// The price.
        /// </value>
        double Price { get; set; }
        
        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        string FullName { get; set; }
    }
    
    /// <summary>
    /// Item types
    /// </summary>
    public enum QBItemType {
        /// <summary>
        /// QB Service item type
        /// </summary>
        Service = 0,
        /// <summary>
        /// QB OtherCharge item type
        /// </summary>
        OtherCharge = 1,
        /// <summary>
        /// QB Payment item type
        /// </summary>
        Payment = 2,
        /// <summary>
        /// QB Discount item type
        /// </summary>
        Discount = 3,
        /// <summary>
        /// QB Subtotal item type
        /// </summary>
        Subtotal = 4,
        /// <summary>
        /// QB NonInventory item type
        /// </summary>
        NonInventory = 5,
        /// <summary>
        /// QB Group item type
        /// </summary>
        Group = 6,
    }
}
