namespace Evtalix.QuickBooks.Services.Model {
    
    /// <summary>
    /// <see cref="IQBObject"/>
    /// </summary>
    public interface IQBAccount : IQBObject {
        
        /// <summary>
        /// Gets or sets the name of the Account.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }
        
        /// <summary>
        /// Gets or sets the account balance.
        /// </summary>
        /// <value>
        /// The balance.
        /// </value>
        /// <remarks>
        /// New accounts that are specified in an [XML] add request automatically
        /// have their balance set to the value of the OpenBalance.
        /// The balance of an existing account cannot be updated using [xml]</remarks>
        double Balance { get; set; }
        
        /// <summary>
        /// Gets or sets the total account balance which inleded subaccounts.
        /// </summary>
        /// <value>
        /// The total balance.
        /// </value>
        /// <remarks>
        /// The total balance of a parent account is the sum of the balance of the parent accountand of all its subaccounts.
        /// The total balance of a subaccount is the same as its balance.
        /// </remarks>
        double TotalBalance { get; set; }
        
        /// <summary>
        /// Gets or sets the name of the currency.
        /// </summary>
        /// <value>
        /// The name of the currency.
        /// </value>
        /// <remarks>
        /// The name (or ISO code) of the transaction's currency. Implied by CurrencyRef.
        /// </remarks>
        string CurrencyName { get; set; }
        
        /// <summary>
        /// Gets or sets the bank number.
        /// </summary>
        /// <value>
        /// The bank number.
        /// </value>
        string BankNumber { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the account.
        /// </summary>
        /// <value>
        /// The type of the account.
        /// </value>
        AccountType AccountType { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is a tax account.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is tax account; otherwise, <c>false</c>.
        /// </value>
        bool IsTaxAccount { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is an active QB object.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        bool IsActive { get; set; }
        
        /// <summary>
        /// Gets or sets the account number.
        /// </summary>
        /// <value>
        /// The account number.
        /// </value>
        string AccountNumber { get; set; }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        IQBAccount Parent { get; set; }
    }
    
    /// <summary>
    /// CODEGEN_OPTION: SIMPLE_TYPE
    /// </summary>
    public enum AccountType {
        /// <summary>
        /// This enum is numbered one higher than ENAccountType, for example atBank is 3 here but 2
        /// there. A conversion must add or subtract one, and Undefined (0) has no counterpart.
        /// </summary>
        Undefined = 0,
        atAccountsPayable = 1,
        atAccountsReceivable = 2,
        atBank = 3,
        atCostOfGoodsSold = 4,
        atCreditCard = 5,
        atEquity = 6,
        atExpense = 7,
        atFixedAsset = 8,
        atIncome = 9,
        atLongTermLiability = 10,
        atNonPosting = 11,
        atOtherAsset = 12,
        atOtherCurrentAsset = 13,
        atOtherCurrentLiability = 14,
        atOtherExpense = 15,
        /// <summary>
        /// The last member is atOtherIncome = 16, against 15 in ENAccountType.
        /// </summary>
        atOtherIncome = 16,
    }
}
