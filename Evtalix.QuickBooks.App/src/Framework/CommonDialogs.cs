using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui.Helpers;

namespace Evtalix.Framework.Ui.ViewModels.Common
{
    /// <summary>
    /// The About dialog: the program's name and version.
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel(ISoftwareService softwareService)
        {
            DisplayName = "About";
            Version = softwareService.Version;
        }

        public virtual string Version { get; private set; }
    }

    /// <summary>
    /// The help window: how the three imports are used.
    /// </summary>
    public class HelpViewModel : ViewModelBase
    {
        public HelpViewModel()
        {
            DisplayName = "Help";
        }
    }

    /// <summary>
    /// The licence dialog: the licence the program runs under.
    /// </summary>
    public class LicenseViewModel : ViewModelBase
    {
        public LicenseViewModel(ILicenseService licenseService)
        {
            DisplayName = "License";
            License = licenseService.License;
        }

        public virtual ILicense License { get; private set; }
    }

    /// <summary>
    /// The dialog that tells how to report a bug.
    /// </summary>
    public class ReportABugViewModel : ViewModelBase
    {
        public ReportABugViewModel()
        {
            DisplayName = "Report a bug";
        }
    }
}
