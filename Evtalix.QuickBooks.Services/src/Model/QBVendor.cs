using System;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// QBVendor => Represent Vendor Object in Quickbooks => <a href="https://developer.intuit.com/app/developer/qbdesktop/docs/api-reference/qbdesktop/vendor">Vendor API</a>
    /// </summary>
    [Serializable()]
    public class QBVendor: QBEmployee, IQBVendor
    {
        /// <summary>
        /// Only the type label differs from QBEmployee; the vendor reuses all employee fields and
        /// behavior.
        /// </summary>
        public override string NameOfType
        {
            get { return "Vendor"; }
        }

        public QBVendor(): base()
        {
        }
    }
}
