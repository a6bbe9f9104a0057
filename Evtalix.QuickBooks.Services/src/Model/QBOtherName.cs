using System;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// QBOtherName => Represent OtherName Object in Quickbooks => <a href="https://developer.intuit.com/app/developer/qbdesktop/docs/api-reference/qbdesktop/othername">OtherName API</a>
    /// </summary>

    [Serializable()]
    public class QBOtherName : QBEmployee, IQBOtherName
    {
        /// <summary>
        /// The label contains a space, unlike "Vendor", so do not use it as an identifier.
        /// </summary>
        public override string NameOfType
        {
            get { return "Other Name"; }
        }

        /// <summary>
        /// Adds nothing beyond QBEmployee's constructor, so an other-name record starts in the same
        /// state as an employee.
        /// </summary>
        public QBOtherName() : base()
        {
            
        }
    }
}
