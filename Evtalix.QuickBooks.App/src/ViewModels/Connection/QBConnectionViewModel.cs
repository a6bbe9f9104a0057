/*
 * Drives the QuickBooks connection step. It copies the session's open state into the visibility
 * flags and uses it to gate the Connect, Next and Disconnect commands. Connect applies the entered
 * company file and the stored timeout to the session and opens it. It then writes the file name
 * the session reports into the saved settings and publishes the step's next navigation event. The
 * displayed path follows the settings manager, and a GoToDashboard message closes the session
 * through the Disconnect command.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.Services;
using Caliburn.Micro;
using NullGuard;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.Connection
{
    public class QBConnectionViewModel : StepViewModelBase, IHandle<GoToDashboard>
    {
        private readonly IQBSession _qbSession;
        private readonly IEventAggregator _eventAggregator;
        private readonly IQBSettingsManager _settingsManager;

        /// <summary>
        /// OnInitialize dereferences the services, which stay null here; the design-time subclass
        /// uses this constructor and sets its values directly.
        /// </summary>
        public QBConnectionViewModel() { }

        public QBConnectionViewModel(
            IQBSession qbSession,
            IEventAggregator eventAggregator,
            IQBSettingsManager settingsManager)
        {
            _qbSession = qbSession;
            _eventAggregator = eventAggregator;
            _settingsManager = settingsManager;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Registers this instance with the aggregator so the GoToDashboard handler below
            // receives messages.
            _eventAggregator.Subscribe(this);
            
            _qbSession.SessionOpened.BindTo(this, v => v.IsSessionOpen);
            _qbSession.SessionOpened.BindTo(this, v => v.ShowDisconnectCommand);
            _qbSession.SessionOpened.BindTo(this, v => v.ShowNextCommand);
            // Connect is shown only while no session is open, the inverse of Disconnect and Next.
            _qbSession.SessionOpened.Select(c => !c).BindTo(this, v => v.ShowConnectCommand);
            
            // Connect's ability to execute follows IsSessionOpen changing to false; Next and
            // Disconnect use the opposite condition.
            ConnectCommand = new ReactiveAsyncCommand(this.ObservableForProperty(vm => vm.IsSessionOpen).Value().Select(b => !b));
            Notificator.RegisterCommand(ConnectCommand);
            ConnectCommand.RegisterAsyncAction(o =>
            {
                // The busy ticket is disposed when the block exits, including when Reload,
                // BeginSession or saving throws.
                using (BusyWatcher.GetTicket())
                {
                    var settings = _settingsManager.LoadQBSettings();

                    _qbSession.Settings.QBFile = QBFile;
                    _qbSession.Settings.Timeout = settings.Timeout;
                    _qbSession.Settings.SetIsLaunchUI(true);

                    _qbSession.Reload();
                    _qbSession.BeginSession();

                    // Replaces the typed path with the file the opened session reports, so both
                    // the view and the saved settings hold the file actually opened.
                    settings.QBFile = QBFile = _qbSession.GetCompanyFileName();
                    _settingsManager.SaveSettings(settings);
                    _eventAggregator.Publish(NextNavigationEvent);
                }
            });
            
            NextCommand = new ReactiveAsyncCommand(this.ObservableForProperty(vm => vm.IsSessionOpen).Value());
            Notificator.RegisterCommand(NextCommand);
            NextCommand.RegisterAsyncAction(o => _eventAggregator.Publish(NextNavigationEvent));

            DisconnectCommand = new ReactiveAsyncCommand(this.ObservableForProperty(vm => vm.IsSessionOpen).Value());
            Notificator.RegisterCommand(DisconnectCommand);
            DisconnectCommand.Subscribe(o => _qbSession.Disconnect());

            ClearCommand = new ReactiveAsyncCommand(this.ObservableForProperty(vm => vm.QBFile).Select(v => !string.IsNullOrEmpty(QBFile)));
            Notificator.RegisterCommand(ClearCommand);
            // Clear only empties the displayed path; the saved settings are not touched here.
            ClearCommand.Subscribe(o => QBFile = string.Empty);
            
            QBVersion = QBInfoHelper.GetQBVersion();
            QBEditions = QBInfoHelper.GetQBEditions();
            // The initial path comes from the saved settings, and each later Updated notification
            // overwrites it.
            QBFile = _settingsManager.LoadQBSettings().QBFile;
            _settingsManager.Updated.Subscribe(s => QBFile = s.QBFile);
        }

        public virtual ReactiveAsyncCommand ConnectCommand { get; set; }
        public virtual ReactiveAsyncCommand DisconnectCommand { get; set; }
        public virtual ReactiveAsyncCommand ClearCommand { get; set; }
        public virtual string QBVersion { get; set; }
        public virtual string QBEditions { get; set; }
        public virtual string QBFile { get; set; }
        public virtual bool IsSessionOpen { get; set; }
        public virtual bool ShowDisconnectCommand { get; set; }
        public virtual bool ShowConnectCommand { get; set; }
        public virtual bool ShowNextCommand { get; set; }

        public virtual void Handle(GoToDashboard message)
        {
            // Executing the command runs its subscriber, which calls Disconnect on the session.
            DisconnectCommand.Execute(null);
        }
    }
}
