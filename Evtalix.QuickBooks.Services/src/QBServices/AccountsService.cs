/*
 * Reads, finds and creates QuickBooks accounts on top of the QBService request helpers. Listing
 * asks for a fixed set of account fields and maps each returned IAccountRet into a QBAccount
 * marked Exists. Counting uses the metadata-only request, and both go through SetListFilter.
 * Lookup by full name searches the session's Accounts collection rather than QuickBooks, and an
 * unmatched name yields an unsaved account marked New. CreateAccount sends an AccountAdd request
 * for New or Undefined accounts and adds the result to that same collection, so later lookups find
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;
using QBFC12Lib;

using Evtalix.QuickBooks.Services.Extensions;
using BinaryAnalysis.UnidecodeSharp;

using NLog;

namespace Evtalix.QuickBooks.Services.QBServices
{
    public class AccountsService : QBService, IAccountsService
    {
        public AccountsService(IQBSession session) : base(session)
        {
            // The base constructor runs first and stores the value; this check then rejects null
            // with ArgumentNullException.
            if (session == null)
                throw new ArgumentNullException("session", "[NullGuard] session is null.");
        }

        public IList<IQBAccount> GetAccounts()
        {
            // These names limit what QuickBooks returns per account; GetItemsFromResponse reads
            // only from these fields.
            var response = GetDataList<IAccountQuery>("FullName", "Name", "ParentRef", "IsActive", "AccountType", "IsTaxAccount", "BankNumber",
                                                      "AccountNumber", "Desc", "Balance", "TotalBalance", "CurrencyRef", "ExternalGUID", "ListID",
                                                        "TimeCreated", "TimeModified");
            return GetItemsFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBAccount> Evtalix.QuickBooks.Services.QBServices.AccountsService::GetAccounts()' is null.");
        }

        public int GetCountOfAccounts()
        {
            return GetDataCount<IAccountQuery>();
        }

        public IQBAccount GetAccount(string accountFullName)
        {
            if (accountFullName == null)
                throw new ArgumentNullException("accountFullName", "[NullGuard] accountFullName is null.");
            // Trimming and Unidecode transliteration mean "  Café " is looked up as "Cafe",
            // compared ignoring case.
            accountFullName = accountFullName.Trim().Unidecode();
            // SingleOrDefault throws if two cached accounts share the name ignoring case; no match
            // gives null.
            IQBAccount qbAccount = Session.Accounts.SingleOrDefault(j => j.FullName.Equals(accountFullName, System.StringComparison.InvariantCultureIgnoreCase));

            IQBAccount result;
            if (qbAccount == null)
                result = new QBAccount { Status = QBObjectStatus.New, FullName = accountFullName };
            else
            {
                // Marks the shared cached instance, so every holder of it sees Exists.
                qbAccount.Status = QBObjectStatus.Exists;
                result = qbAccount;
            }
            return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBAccount Evtalix.QuickBooks.Services.QBServices.AccountsService::GetAccount(System.String)' is null.");
        }

        public IQBAccount GetOrCreateAccount(string accountFullName)
        {
            if (accountFullName == null)
                throw new ArgumentNullException("accountFullName", "[NullGuard] accountFullName is null.");
            IQBAccount account = this.GetAccount(accountFullName);

            // Only New accounts are sent to QuickBooks; a cached account is returned as found.
            var result = account.Status == QBObjectStatus.New ? this.CreateAccount(account) : account;
            return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBAccount Evtalix.QuickBooks.Services.QBServices.AccountsService::GetOrCreateAccount(System.String)' is null.");
        }

        public IQBAccount CreateAccount(IQBAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("account", "[NullGuard] account is null.");
            IQBAccount created;
            // Accounts with any other status, such as Exists, Successfully or Error, are returned
            // unchanged with no request.
            if (account.Status == QBObjectStatus.New || account.Status == QBObjectStatus.Undefined)
            {
                AnotarLogger.Debug("Method: 'IQBAccount CreateAccount(IQBAccount)'. Line: ~79. QB CreateAccount {0}", account.Name);
                IMsgSetRequest request = Session.GetRequest();
                IAccountAdd accountAdd = request.AppendAccountAddRq();
                // Name is sent trimmed and transliterated, the same form GetAccount uses for
                // lookups.
                accountAdd.Name.SetValue(account.Name.Trim().Unidecode());
                // Each optional field is set only when the model has a value, so unset ones stay
                // out of the request.
                if (account.Parent != null)
                    accountAdd.ParentRef.FullName.SetValue(account.Parent.GetCurrentAccountFullName());
                if (account.Description != null)
                    accountAdd.Desc.SetValue(account.Description);
                if (account.BankNumber != null)
                    accountAdd.BankNumber.SetValue(account.BankNumber);
                if (account.AccountNumber != null)
                    accountAdd.AccountNumber.SetValue(account.AccountNumber);
                if (account.CurrencyName != null)
                    accountAdd.CurrencyRef.FullName.SetValue(account.CurrencyName);
                if (account.AccountType != AccountType.Undefined)
                    accountAdd.AccountType.SetValue(ConvertAccountType(account.AccountType));
                // IsActive is always sent, false included.
                accountAdd.IsActive.SetValue(account.IsActive);

                // Does not throw; it sets Status to Successfully or Error on account itself.
                var result = DoRequestSafely(account, request);
                // The account joins the session list whatever status the request left it with, so
                // a later GetAccount finds it and marks it Exists.
                Session.Accounts.Add(result);
                created = result;
            }
            else
                created = account;
            return created ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBAccount Evtalix.QuickBooks.Services.QBServices.AccountsService::CreateAccount(Evtalix.QuickBooks.Services.Model.IQBAccount)' is null.");
        }
        private IList<IQBAccount> GetItemsFromResponse(IResponse response)
        {
            var list = new List<IQBAccount>();
            // A Detail that is not an IAccountRetList, null included, gives an empty list.
            var retList = response.Detail as IAccountRetList;
            if (retList == null)
                return list;
            for (var i = 0; i < retList.Count; ++i)
            {
                IAccountRet ret = retList.GetAt(i);
                if (ret == null)
                {
                    // Stops at the first null entry, so any entries after it are dropped.
                    break;
                }
                // Name, FullName and IsActive are read with no null checks; the remaining fields
                // are read only when present.
                var account = new QBAccount { Status = QBObjectStatus.Exists, Name = ret.Name.GetValue(), FullName = ret.FullName.GetValue(), IsActive = ret.IsActive.GetValue() };
                if (ret.ParentRef != null && ret.ParentRef.FullName != null)
                    account.Parent = account.ParseAccount(ret.ParentRef.FullName.GetValue());
                if (ret.IsTaxAccount != null)
                    account.IsTaxAccount = ret.IsTaxAccount.GetValue();
                if (ret.AccountNumber != null)
                    account.AccountNumber = ret.AccountNumber.GetValue();
                if (ret.BankNumber != null)
                    account.BankNumber = ret.BankNumber.GetValue();
                if (ret.Balance != null)
                    account.Balance = ret.Balance.GetValue();
                if (ret.TotalBalance != null)
                    account.TotalBalance = ret.TotalBalance.GetValue();
                if (ret.CurrencyRef != null)
                    account.CurrencyName = ret.CurrencyRef.FullName.GetValue();
                if (ret.Desc != null)
                    account.Description = ret.Desc.GetValue();
                if (ret.AccountType != null)
                    account.AccountType = ConvertAccountType(ret.AccountType.GetValue());
                if (ret.ListID != null)
                    account.ListId = ret.ListID.GetValue();
                if (ret.TimeCreated != null)
                    account.TimeCreated = ret.TimeCreated.GetValue();
                if (ret.TimeModified != null)
                    account.TimeModified = ret.TimeModified.GetValue();
                list.Add(account);
            }
            return list;
        }
        /// <summary>
        /// Called by the base builders right after the query is appended, for list and count
        /// requests alike.
        /// </summary>
        public override void SetListFilter<T>(ref T query)
        {
            if (query == null)
                throw new ArgumentNullException("query", "[NullGuard] query is null.");
            var listFilter = query as IAccountQuery;
            // Only account queries get the "All" active-status filter; other query types keep the
            // SDK default.
            if (listFilter != null)
                listFilter.ORAccountListQuery.AccountListFilter.ActiveStatus.SetAsString("All");
        }
        /// <summary>
        /// Maps by member name: the value's name in one enum is parsed in the other. If that name
        /// is absent there, or the value has no name, TryParse fails and the target enum's zero
        /// value is returned.
        /// </summary>
        public static AccountType ConvertAccountType(ENAccountType accountType)
        {
            var sAccountType = Enum.GetName(typeof(ENAccountType), accountType);
            AccountType converted;
            Enum.TryParse(sAccountType, out converted);

            return converted;
        }
        /// <summary>
        /// Same mapping in the other direction, with the same zero-value result when no member of
        /// that name exists.
        /// </summary>
        public static ENAccountType ConvertAccountType(AccountType accountType)
        {
            string sAccountType = Enum.GetName(typeof(AccountType), accountType);
            ENAccountType converted;
            Enum.TryParse(sAccountType, out converted);

            return converted;
        }

        /// <summary>
        /// Used here for a debug line each time CreateAccount sends an AccountAdd request.
        /// </summary>
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.Services.QBServices.AccountsService");
    }
}
