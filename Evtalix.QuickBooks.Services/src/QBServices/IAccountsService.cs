namespace Evtalix.QuickBooks.Services.QBServices {
    using Evtalix.QuickBooks.Services.Model;
    using System.Collections.Generic;
    
    /// <summary>
    /// QuickBooks Accounts Service
    /// </summary>
    public interface IAccountsService {
        
        /// <summary>
        /// Gets the accounts.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBAccount> GetAccounts();
        
        /// <summary>
        /// Gets the count of accounts.
        /// </summary>
        /// <returns></returns>
        int GetCountOfAccounts();
        
        /// <summary>
        /// Gets the account.
        /// </summary>
        /// <param name="accountFullName">Full name of the account.</param>
        /// <returns></returns>
        Model.IQBAccount GetAccount(string accountFullName);
        
        /// <summary>
        /// Gets the or create account.
        /// </summary>
        /// <param name="accountFullName">Full name of the account.</param>
        /// <returns></returns>
        Model.IQBAccount GetOrCreateAccount(string accountFullName);
        
        /// <summary>
        /// Creates the account.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <returns></returns>
        Model.IQBAccount CreateAccount(Model.IQBAccount account);
    }
}
