/*
 * One row for a customer view. It copies an Easy Projects customer's fields and holds the
 * QuickBooks customer matched to it. Every member is an auto property, so the row only stores what
 * it is given.
 */
using Caliburn.Micro;
using Evtalix.QuickBooks.Services.Model;

namespace Evtalix.QuickBooks.App.Models
{
    /// <summary>
    /// Row of an Easy Projects customer with the QuickBooks customer it is mapped to.
    /// </summary>
    public class CustomerDataModel : PropertyChangedBase
    {
        public virtual int CustomerId { get; set; }
        public virtual string CustomerName { get; set; }
        public virtual string Country { get; set; }
        public virtual string City { get; set; }
        public virtual string State { get; set; }
        public virtual string Phone { get; set; }
        public virtual string AltPhone { get; set; }
        public virtual string Fax { get; set; }
        public virtual string PostalCode { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string Notes { get; set; }
        public virtual IQBCustomer Customer { get; set; }
        /// <summary>
        /// Checked is a bindable flag; nothing in this class reads or sets it.
        /// </summary>
        public virtual bool Checked { get; set; }
    }
}
