/*
 * Customer model holding contact details, billing and shipping addresses and an optional job; all
 * its properties are plain except IsActive, which the constructor sets to true.
 */
using System;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Customer; a listed customer carries its job (the deepest one of its full name).
    /// </summary>
    [Serializable]
    public class QBCustomer : QBObject, IQBCustomer
    {
        public QBCustomer()
        {
            IsActive = true;
        }

        public string Name { get; set; }

        public IQBAddress BillAddress { get; set; }

        public IQBAddress ShipAddress { get; set; }

        /// <summary>
        /// Setting this does not set the job's Customer, so both sides must be assigned separately.
        /// </summary>
        public IQBJob Job { get; set; }

        public string Currency { get; set; }

        public string CompanyName { get; set; }

        public string Phone { get; set; }

        public string AltPhone { get; set; }

        public string Fax { get; set; }

        public string Notes { get; set; }

        public bool IsActive { get; set; }

        public string Contact { get; set; }
    }
}
