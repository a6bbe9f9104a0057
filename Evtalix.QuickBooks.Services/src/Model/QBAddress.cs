/*
 * Serializable postal address with five free address lines plus country, city, state and postal
 * code, all plain settable properties.
 */
using System;

namespace Evtalix.QuickBooks.Services.Model
{
    [Serializable]
    public class QBAddress : IQBAddress
    {
        public string Addr1 { get; set; }

        public string Addr2 { get; set; }

        public string Addr3 { get; set; }

        public string Addr4 { get; set; }

        public string Addr5 { get; set; }

        public string Country { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }
    }
}
