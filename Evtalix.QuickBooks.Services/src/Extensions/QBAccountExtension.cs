/*
 * Converts between colon-separated account paths and chains of account objects linked by Parent.
 * ParseAccount builds the chain from a path, and GetCurrentAccountFullName walks a chain back into
 * a path, trimming each name on the way.
 */
using System;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;

namespace Evtalix.QuickBooks.Services.Extensions
{
    public static class QBAccountExtension
    {
        /// <summary>
        /// Uses the receiver only for its AccountType and returns a new leaf. For "A:B:C" it builds
        /// A (no parent, FullName "A"), then B under A ("A:B"), then C under B ("A:B:C"), and
        /// returns C.
        /// </summary>
        public static IQBAccount ParseAccount(this IQBAccount account, string accountFullName)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            if (string.IsNullOrEmpty(accountFullName))
                throw new ArgumentNullException("accountFullName");

            var accountNames = accountFullName.Split(':');
            IQBAccount lastParent = null;
            for (int i = 0; i < accountNames.Length; i++)
            {
                lastParent = new QBAccount()
                {
                    Name = accountNames[i],
                    Parent = lastParent,
                    Status = QBObjectStatus.Undefined,
                    FullName = string.Join(":", accountNames, 0, i + 1),
                    AccountType = account.AccountType
                };
            }

            return lastParent;
        }
        
        /// <summary>
        /// Recurses up through Parent, so the root's name comes first: a chain A then child B gives
        /// "A:B". A null Name at any level throws when Trim is called.
        /// </summary>
        public static string GetCurrentAccountFullName(this IQBAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            return account.Parent == null
                                ? account.Name.Trim()
                                : GetCurrentAccountFullName(account.Parent) + ':' + account.Name.Trim();
        }
    }
}
