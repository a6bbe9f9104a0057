using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using EasyProjectsStandIn;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.QuickBooks.App;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.Tests.Helpers;
using Evtalix.Tests.QuickBooks;
using Xunit;

// The app's settings and the mapping table are stored once per user, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evtalix.Tests.App
{
    /// <summary>
    /// What an app test runs against: the Easy Projects stand-in on a free port, a fresh copy of the
    /// QuickBooks stand-in company, and the stored settings pointing at both.
    /// </summary>
    public class AppTestHost : IDisposable
    {
        public AppTestHost()
        {
            DispatcherPatch.Install();
            Server = EasyProjectsServer.StartOnFreePort(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.xml"));
            CompanyFile = QuickBooksTestData.NewCompanyFile();
            new SettingsManager().SaveSettings(new ClientSettings { EasyProjectsRoot = Server.Root.ToString(), UserName = "admin", Password = "admin123" });
            new QBSettingsManager().SaveSettings(new QBClientSettings { QBFile = CompanyFile, Timeout = TimeSpan.FromSeconds(30) });
            new QBSettingsManager().SaveAppSettings(new QBAppSettings());
        }

        public EasyProjectsServer Server { get; private set; }

        public string CompanyFile { get; private set; }

        public static void WaitFor(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            Assert.True(DispatcherPatch.PumpUntil(condition, TimeSpan.FromSeconds(60)), "timed out waiting at line " + line);
        }

        /// <summary>
        /// Runs what the test thread's Dispatcher holds, as the UI thread does between two clicks.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Builds the shell with the licence, opens the tile's wizard and passes both connection
        /// steps, as the clicks would; returns the shell with the wizard's third step active.
        /// </summary>
        public static ShellViewModel OpenImportStep(ILicenseService license, Type tile, Action betweenTheSteps = null)
        {
            var shell = AppBootstrapper.CreateShell(new RecordingWindowManager(), license);
            shell.Activate();
            shell.Dashboard.TileCommand.Execute(tile);
            var wizard = (NavigableConductor)shell.ActiveItem;
            ((EPConnectionViewModel)wizard.ActiveItem).ConnectCommand.Execute(null);
            WaitFor(() => wizard.ActiveItem is QBConnectionViewModel);
            betweenTheSteps?.Invoke();
            ((QBConnectionViewModel)wizard.ActiveItem).ConnectCommand.Execute(null);
            WaitFor(() => wizard.ActiveItem == wizard.Items[2]);
            return shell;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Keeps every message published on the aggregator it subscribes to.
    /// </summary>
    public class PublishedMessages : IHandle<object>
    {
        private readonly List<object> _messages = new List<object>();

        public PublishedMessages(IEventAggregator events)
        {
            events.Subscribe(this);
        }

        public IList<object> All
        {
            get { lock (_messages) return _messages.ToList(); }
        }

        public void Handle(object message)
        {
            lock (_messages) _messages.Add(message);
        }
    }

    /// <summary>
    /// The test's own licence, handed to the wizards in place of the program's free one.
    /// </summary>
    public class TestLicense : ILicenseService, ILicense
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ILicense License { get { return this; } }
        public bool IsFree { get; set; }
        public bool IsTrial { get; set; }
        public DateTime ExpiredDate { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// Keeps the view models it is asked to show instead of opening windows.
    /// </summary>
    public class RecordingWindowManager : IWindowManager
    {
        public readonly List<object> Shown = new List<object>();

        public bool? ShowDialog(object rootModel)
        {
            Shown.Add(rootModel);
            return true;
        }

        public void ShowWindow(object rootModel)
        {
            Shown.Add(rootModel);
        }
    }
}
