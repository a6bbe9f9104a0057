using System;
using System.ComponentModel;
using Evtalix.Framework.Licensing;

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// Holds the licence the program runs under; License changes are announced.
    /// </summary>
    public interface ILicenseService : INotifyPropertyChanged
    {
        ILicense License { get; }
    }

    /// <summary>
    /// The running program's version and whether a newer one is out.
    /// </summary>
    public interface ISoftwareService : INotifyPropertyChanged
    {
        string Version { get; }
        bool UpdateAvailable { get; }
    }
}

namespace Evtalix.Framework.Licensing
{
    public interface ILicense
    {
        bool IsFree { get; }
        bool IsTrial { get; }
        DateTime ExpiredDate { get; }

        /// <summary>
        /// The number of seats the licence covers.
        /// </summary>
        int Quantity { get; }
    }
}
