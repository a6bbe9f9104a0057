/*
 * Serializable account model; a new account starts active, and its Name falls back to FullName
 * until it is set.
 */
using System;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Account; a new account known only by its full name takes that as its name.
    /// </summary>
    [Serializable]
    public class QBAccount : QBObject, IQBAccount
    {
        /// <summary>
        /// This stays null until Name is set. While it is null, reading Name returns FullName, so
        /// setting Name to null restores that fallback.
        /// </summary>
        private string _name;

        public QBAccount()
        {
            IsActive = true;
        }

        public string Name
        {
            get { return _name ?? FullName; }
            set { _name = value; }
        }

        public string Description { get; set; }

        public double Balance { get; set; }

        public double TotalBalance { get; set; }

        public string CurrencyName { get; set; }

        public string BankNumber { get; set; }

        public AccountType AccountType { get; set; }

        public bool IsTaxAccount { get; set; }

        public bool IsActive { get; set; }

        public string AccountNumber { get; set; }

        public IQBAccount Parent { get; set; }
    }
}
