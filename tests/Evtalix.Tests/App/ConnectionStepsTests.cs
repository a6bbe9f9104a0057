/*
 * Tests the two connection steps of the wizards and the two settings managers on their own,
 * without the shell. Each step is built by hand against the host's server and company copy, and
 * its success or failure is read from two places: the navigation messages that reach `_published`
 * through the test's own aggregator, and the notifications the step reports. A step is activated
 * before its commands run, and every check waits with `WaitFor`, because connecting finishes on
 * the Dispatcher. The last test stores settings, reads them back through new manager instances,
 * and then saves and loads concurrently.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Evtalix.Framework;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.Services;
using Evtalix.Services;
using Evtalix.Tests.QuickBooks;
using Xunit;

namespace Evtalix.Tests.App
{
    public class ConnectionStepsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own server
        /// port, its own company copy and freshly stored settings.
        /// </summary>
        private readonly AppTestHost _host = new AppTestHost();
        /// <summary>
        /// The test's own aggregator: whatever the steps publish during one test lands in
        /// `_published` and nowhere else, so the checks can count the messages exactly.
        /// </summary>
        private readonly EventAggregator _events = new EventAggregator();
        private readonly PublishedMessages _published;

        public ConnectionStepsTests()
        {
            _published = new PublishedMessages(_events);
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// Builds the first step as a wizard would. `NextNavigationEvent` is the message published
        /// when the connection succeeds. Subscribing the notifications to `Notificator` is what
        /// makes the step's errors appear in `notifications.Notifications`.
        /// </summary>
        private EPConnectionViewModel EasyProjectsStep(NotificationsViewModel notifications)
        {
            var settings = new SettingsManager();
            var step = new EPConnectionViewModel(new EasyProjectsConnection(settings), _events, settings)
            {
                NextNavigationEvent = new TimeEntryNavigationEvent.GoToQbConnection()
            };
            notifications.Subscribe(step.Notificator);
            step.Activate();
            return step;
        }

        [Fact]
        public void ConnectsToEasyProjectsAndSavesTheSettings()
        {
            // Overwrites the host's stored settings with empty ones, so the values typed below are
            // the only source and the stored values checked at the end show that the step saved
            // them.
            new SettingsManager().SaveSettings(new ClientSettings());
            var notifications = new NotificationsViewModel();
            var step = EasyProjectsStep(notifications);

            step.EasyProjectsRoot = _host.Server.Root.ToString();
            step.UserName = "pmorgan";
            step.Password = "pm-2024";
            step.ConnectCommand.Execute(null);

            // Waits for the first message and then uses `Single`, so a second navigation message
            // would also fail the test.
            AppTestHost.WaitFor(() => _published.All.Any());
            Assert.IsType<TimeEntryNavigationEvent.GoToQbConnection>(_published.All.Single());
            Assert.True(step.IsConnected);
            Assert.Empty(notifications.Notifications);
            var stored = new SettingsManager().LoadSettings();
            Assert.Equal(_host.Server.Root.ToString(), stored.EasyProjectsRoot);
            Assert.Equal("pmorgan", stored.UserName);
        }

        [Fact]
        public void AWrongPasswordIsNotifiedAndGoesNowhere()
        {
            var notifications = new NotificationsViewModel();
            var step = EasyProjectsStep(notifications);

            // Only the password is set; the step keeps the other fields it has after activation,
            // so the server refuses just the password.
            step.Password = "wrong";
            step.ConnectCommand.Execute(null);

            AppTestHost.WaitFor(() => notifications.Notifications.Any());
            Assert.Contains("Incorrect username or password", notifications.Notifications.Single());
            // A refused login publishes no navigation message, so the wizard stays on this step.
            Assert.Empty(_published.All);
            Assert.False(step.IsConnected);
        }

        [Fact]
        public void ConnectsToQuickBooksThenDisconnectsAndClears()
        {
            var settingsManager = new QBSettingsManager();
            // An empty file is stored and the session is built on empty settings, so the file
            // checked after connecting can only be the one typed into the step.
            settingsManager.SaveSettings(new QBClientSettings { QBFile = "", Timeout = TimeSpan.FromSeconds(30) });
            var session = new QBSession(QuickBooksTestData.Settings(""));
            var step = new QBConnectionViewModel(session, _events, settingsManager)
            {
                NextNavigationEvent = new TimeEntryNavigationEvent.GoToEpTreeView()
            };
            step.Activate();

            step.QBFile = _host.CompanyFile;
            step.ConnectCommand.Execute(null);

            AppTestHost.WaitFor(() => _published.All.Any());
            Assert.IsType<TimeEntryNavigationEvent.GoToEpTreeView>(_published.All.Single());
            // After connecting, the session is open and only the disconnect command is offered.
            Assert.True(step.IsSessionOpen && step.ShowDisconnectCommand && !step.ShowConnectCommand);
            Assert.Equal(_host.CompanyFile, step.QBFile);
            Assert.Equal(_host.CompanyFile, settingsManager.LoadQBSettings().QBFile);
            // The session handed to the step is the one connected, so it can read the company's
            // customers.
            Assert.NotEmpty(session.CustomerJobsService.GetCustomers());

            // Disconnecting brings back the connect command; clearing then resets the file to an
            // empty string, not to null.
            step.DisconnectCommand.Execute(null);
            AppTestHost.WaitFor(() => !step.IsSessionOpen);
            Assert.True(step.ShowConnectCommand);

            step.ClearCommand.Execute(null);
            AppTestHost.WaitFor(() => step.QBFile == string.Empty);
        }

        [Fact]
        public void SettingsManagersKeepWhatTheySaveAndAnnounceIt()
        {
            var settingsManager = new SettingsManager();
            IClientSettings announced = null;
            // `Updated` is an observable. These handlers keep the settings object announced by the
            // last save, for the checks below.
            settingsManager.Updated.Subscribe(s => announced = s);
            var qbSettingsManager = new QBSettingsManager();
            IQBClientSettings qbAnnounced = null;
            qbSettingsManager.Updated.Subscribe(s => qbAnnounced = s);

            settingsManager.SaveSettings(new ClientSettings
            {
                EasyProjectsRoot = "http://127.0.0.1:1/", UserName = "dlee", Password = "dl-2024",
                IsDisplayOnlyMyProjects = true, DontImportTasksEndedDaysAgo = 14
            });
            qbSettingsManager.SaveSettings(new QBClientSettings { QBFile = "company.xml", Timeout = TimeSpan.FromMinutes(3) });
            qbSettingsManager.SaveAppSettings(new QBAppSettings
            {
                TimeEntry_Import_DataRangeType = DateRangeType.Custom,
                TimeEntry_Import_DataFrom = new DateTime(2024, 4, 1),
                TimeEntry_Import_DataTo = new DateTime(2024, 4, 12)
            });

            // Each manager stores its own fields and keeps the other's.
            var stored = new SettingsManager().LoadSettings();
            Assert.Equal(new object[] { "http://127.0.0.1:1/", "dlee", "dl-2024", true, 14 },
                new object[] { stored.EasyProjectsRoot, stored.UserName, stored.Password, stored.IsDisplayOnlyMyProjects, stored.DontImportTasksEndedDaysAgo });
            Assert.Equal("dlee", announced.UserName);
            var qbStored = new QBSettingsManager().LoadQBSettings();
            Assert.Equal("company.xml", qbStored.QBFile);
            Assert.Equal(TimeSpan.FromMinutes(3), qbStored.Timeout);
            Assert.Equal("company.xml", qbAnnounced.QBFile);
            var range = new QBSettingsManager().LoadAppSettings();
            Assert.Equal(DateRangeType.Custom, range.TimeEntry_Import_DataRangeType);
            Assert.Equal(new DateTime(2024, 4, 1), range.TimeEntry_Import_DataFrom);
            Assert.Equal(new DateTime(2024, 4, 12), range.TimeEntry_Import_DataTo);

            // Steps save and load from the task pool and the UI thread at once; the store stays readable.
            for (var round = 0; round < 30; round++)
            {
                // Four saves and loads run at once on the task pool, thirty times in a row; after
                // each round a new manager must still read the stored user name.
                Parallel.Invoke(
                    () => settingsManager.SaveSettings(stored),
                    () => qbSettingsManager.SaveSettings(qbStored),
                    () => qbSettingsManager.SaveAppSettings(range),
                    () => qbSettingsManager.LoadAppSettings());
                Assert.Equal("dlee", new SettingsManager().LoadSettings().UserName);
            }
        }
    }
}
