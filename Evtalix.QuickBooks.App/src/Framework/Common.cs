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

namespace Evtalix.Framework.Common
{
    /// <summary>
    /// The program's licence service: it runs under the free licence.
    /// </summary>
    public class LicenseService : ILicenseService
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual ILicense License { get; } = new FreeLicense();
    }

    /// <summary>
    /// The version of the running program; no update source is known, so none is available.
    /// </summary>
    public class SoftwareService : ISoftwareService
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string Version
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public virtual bool UpdateAvailable { get; private set; }
    }
}

namespace Evtalix.Framework.Licensing
{
    /// <summary>
    /// The free licence: no seats, no trial, no expiry.
    /// </summary>
    public class FreeLicense : ILicense
    {
        public bool IsFree { get { return true; } }
        public bool IsTrial { get { return false; } }
        public DateTime ExpiredDate { get { return DateTime.MaxValue; } }
        public int Quantity { get { return 0; } }
    }
}
