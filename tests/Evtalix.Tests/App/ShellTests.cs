using System;
using System.Linq;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.QuickBooks.App;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.App.ViewModels.Customers;
using Evtalix.QuickBooks.App.ViewModels.TimeEntries;
using Evtalix.QuickBooks.App.ViewModels.Users;
using Xunit;

namespace Evtalix.Tests.App
{
    public class ShellTests : IDisposable
    {
        private readonly AppTestHost _host = new AppTestHost();
        private readonly RecordingWindowManager _windowManager = new RecordingWindowManager();
        private readonly ShellViewModel _shell;

        public ShellTests()
        {
            // The real `LicenseService` is used, so the dashboard shows the free licence state
            // checked below.
            _shell = AppBootstrapper.CreateShell(_windowManager, new LicenseService());
            _shell.Activate();
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        [Fact]
        public void OpensOnTheDashboardWithTheWizardsLockedByTheFreeLicence()
        {
            var dashboard = _shell.Dashboard;

            Assert.Same(dashboard, _shell.ActiveItem);
            Assert.Equal(Resources.MainWindowView_Header, _shell.DisplayName);
            // With the free licence, none of the three wizard tiles is enabled and only the
            // activate tile is shown.
            Assert.False(dashboard.TimeEntriesIsEnabled || dashboard.UsersIsEnabled || dashboard.CustomersIsEnabled);
            Assert.False(dashboard.ShowIsActivatedTile);
            Assert.True(dashboard.ShowActivateTile);
        }

        [Fact]
        public void TilesOpenTheirWizardOnItsFirstStepAndTheToolbarGoesBack()
        {
            // The tile command takes the wizard's navigation type and is executed directly. Every
            // wizard opens on its server connection step.
            _shell.Dashboard.TileCommand.Execute(typeof(GoToUsers));
            var users = Assert.IsType<UsersViewModel>(_shell.ActiveItem);
            Assert.IsType<EPConnectionViewModel>(users.ActiveItem);
            Assert.True(_shell.Toolbar.DisplayBackButton);

            _shell.Dashboard.TileCommand.Execute(typeof(GoToCustomers));
            Assert.IsType<EPConnectionViewModel>(Assert.IsType<CustomersViewModel>(_shell.ActiveItem).ActiveItem);
            // The dashboard button returns to the dashboard from any wizard.
            _shell.Toolbar.BackToDashboardCommand.Execute(null);
            Assert.Same(_shell.Dashboard, _shell.ActiveItem);

            _shell.Dashboard.TileCommand.Execute(typeof(GoToTimeEntries));
            var timeEntries = Assert.IsType<TimeEntriesViewModel>(_shell.ActiveItem);
            var firstStep = Assert.IsType<EPConnectionViewModel>(timeEntries.ActiveItem);
            // Connects with the settings the host stored, which moves the wizard to its second
            // step.
            firstStep.ConnectCommand.Execute(null);
            AppTestHost.WaitFor(() => timeEntries.ActiveItem is QBConnectionViewModel);

            // Back walks the wizard's steps first, then the screens.
            _shell.Toolbar.BackCommand.Execute(null);
            Assert.Same(firstStep, timeEntries.ActiveItem);
            Assert.True(_shell.Toolbar.DisplayBackButton);
            _shell.Toolbar.BackCommand.Execute(null);
            Assert.Same(_shell.Dashboard, _shell.ActiveItem);
            Assert.False(_shell.Toolbar.DisplayBackButton);
        }

        [Fact]
        public void ToolbarHandsItsDialogsToTheWindowManager()
        {
            _shell.Toolbar.OpenAbout.Execute(null);
            _shell.Toolbar.OpenHelp.Execute(null);
            _shell.Toolbar.OpenLicense.Execute(null);
            _shell.Toolbar.OpenReportABug.Execute(null);

            // Dialogs are recorded in the order they were opened, so index 2 is the licence
            // dialog.
            Assert.Equal(new[] { typeof(AboutViewModel), typeof(HelpViewModel), typeof(LicenseViewModel), typeof(ReportABugViewModel) },
                _windowManager.Shown.Select(d => d.GetType()));
            // The licence dialog shows the free licence of the real service.
            Assert.True(((LicenseViewModel)_windowManager.Shown[2]).License.IsFree);
        }

        [Fact]
        public void FooterShowsTheVersionAndThisYearsCopyright()
        {
            Assert.Equal(typeof(ShellViewModel).Assembly.GetName().Version.ToString(), _shell.Footer.Version);
            Assert.Contains(DateTime.Now.Year.ToString(), _shell.Footer.Copyright);
        }
    }
}
