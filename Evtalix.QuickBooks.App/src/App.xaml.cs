using System.Windows;
using Caliburn.Micro;
using Evtalix.Framework.Common;

namespace Evtalix.QuickBooks.App
{
    /// <summary>
    /// The start: shows the shell the bootstrapper composes in the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var windowManager = new WindowManager();
            windowManager.ShowWindow(AppBootstrapper.CreateShell(windowManager, new LicenseService()));
        }
    }
}
