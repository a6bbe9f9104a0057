namespace QBFC12Lib {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// AccountAdd request
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("56000841-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifierAttribute()]
    public interface IAccountAdd : IQBBase {
        
        /// <summary>
        /// Name of the account. Account types are grouped into categories, and must use a specific naming convention indicating which category of account type it is. An account type that is requested with a disallowed name will return an error. 
        /// </summary>
        IQBStringType Name {
            // Properties are read-only because they return value objects that are set through
            // their own members. Each DispId must match the library's dispatch id, or calls reach
            // the wrong member.
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Flag indicates if the account is active or not. 
        /// </summary>
        IQBBoolType IsActive {
            // DispIds skip numbers, such as 8 after 7, so each one has to be copied exactly and
            // not renumbered.
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Parent account. For subaccounts, this is the parent account name and is optional. (Not used for payroll or other account types that do not permit subaccounts.)
        /// </summary>
        IQBBaseRef ParentRef {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Account type. QuickBooks account category types are ["AccountsPayable", "AccountsReceivable", "Bank", "CostOfGoodsSold", "CreditCard", "Equity", "Expense", "FixedAsset", "Income", "LongTermLiability", "OtherAsset", "OtherCurrentAsset", "OtherCurrentLiability", "OtherExpense", "OtherIncome"]. 
        /// </summary>
        IQBENAccountTypeType AccountType {
            // Typed wrapper over ENAccountType, which is numbered from 0.
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Account number. 
        /// </summary>
        IQBStringType AccountNumber {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Bank number. 
        /// </summary>
        IQBStringType BankNumber {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Account description. 
        /// </summary>
        IQBStringType Desc {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Pointer to currency info 
        /// </summary>
        IQBBaseRef CurrencyRef {
            // Currency reference, with a DispId of 16 that is not consecutive with the one before.
            [DispId(16)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    /// <summary>
    /// Account Response
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("56000462-AAED-4579-AAEE-F65FDAD0766A")]
    [TypeIdentifierAttribute()]
    public interface IAccountRet : IQBBase {
        
        /// <summary>
        /// List ID. 
        /// </summary>
        IQBIDType ListID {
            // ListID identifies the account. Its value belongs in IQBObject.ListId.
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Date and time when account was created. 
        /// </summary>
        IQBDateTimeType TimeCreated {
            // Creation and modification times that correspond to TimeCreated and TimeModified on
            // IQBObject.
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Date and time when account was last updated. 
        /// </summary>
        IQBDateTimeType TimeModified {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Name of the account. 
        /// </summary>
        IQBStringType Name {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Name of the account that includes the names of its parent accounts 
        /// </summary>
        IQBStringType FullName {
            // FullName includes the parent account names, which IQBAccount.Parent represents as a
            // link.
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Flag indicates if the account is active or not. 
        /// </summary>
        IQBBoolType IsActive {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Pointer to the parent account. 
        /// </summary>
        IQBBaseRef ParentRef {
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Account type. 
        /// </summary>
        IQBENAccountTypeType AccountType {
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Flag indicates if it is a tax account. 
        /// </summary>
        IQBBoolType IsTaxAccount {
            // Source for IQBAccount.IsTaxAccount. This flag has no counterpart in IAccountAdd.
            [DispId(16)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Account number. 
        /// </summary>
        IQBStringType AccountNumber {
            [DispId(17)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Bank number. 
        /// </summary>
        IQBStringType BankNumber {
            [DispId(18)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Description of the account. 
        /// </summary>
        IQBStringType Desc {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// The total of balances of transactions in the register including individual transactions that make up a split transaction and not including an interim register balance. &lt;br&gt;&lt;br&gt;
        /// </summary>
        IQBAmountType Balance {
            // Balance covers the account alone, while TotalBalance also includes subaccounts.
            [DispId(21)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// For subaccounts not used for payroll or other account types (set as “None”), this is the total balance of a specific parent account. The total balance of a parent account is the sum of the balance of the parent account and the balance of its requested subaccounts and their child accounts.
        /// </summary>
        IQBAmountType TotalBalance {
            [DispId(22)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Information about the account's currency. 
        /// </summary>
        IQBBaseRef CurrencyRef {
            // Currency reference, whose name fills IQBAccount.CurrencyName.
            [DispId(26)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
