/*
 * Connection step of the customers and users wizards. On initialize it binds IsConnected to the
 * connection's state, builds the Connect and Next commands, and fills the fields from the stored
 * settings. Connect saves the fields, connects and publishes the step's next navigation event.
 * Next only publishes that event, and it can run only while connected. Errors from both commands
 * reach the step's Notificator.
 */
using System;
using Evtalix.Framework;
using Evtalix.Services;
using Caliburn.Micro;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.Connection
{
    /// <summary>
    /// Wizard step that connects to Easy Projects with the stored address and credentials, saving
    /// what the user typed before it connects.
    /// </summary>
    public class EPConnectionViewModel : StepViewModelBase
    {
        private readonly EasyProjectsConnection _connection;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsManager _settingsManager;

        /// <summary>
        /// Leaves all three services null. OnInitialize needs the other constructor.
        /// </summary>
        public EPConnectionViewModel() { }

        public EPConnectionViewModel(
            EasyProjectsConnection connection,
            IEventAggregator eventAggregator,
            ISettingsManager settingsManager)
        {
            _connection = connection;
            _eventAggregator = eventAggregator;
            _settingsManager = settingsManager;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Connected replays its latest value, so IsConnected takes the current state as soon
            // as it is bound.
            _connection.Connected.BindTo(this, v => v.IsConnected);

            // The action runs off the UI thread. An exception it throws reaches ThrownExceptions,
            // which the Notificator turns into a message.
            ConnectCommand = new ReactiveAsyncCommand();
            Notificator.RegisterCommand(ConnectCommand);
            ConnectCommand.RegisterAsyncAction(o =>
            {
                // The ticket is released when the block exits, including when Connect throws, so
                // the busy state cannot stay on.
                using (BusyWatcher.GetTicket())
                {
                    // The connection reads what is stored, so the typed values are saved first.
                    var settings = _settingsManager.LoadSettings();
                    settings.EasyProjectsRoot = EasyProjectsRoot;
                    settings.UserName = UserName;
                    settings.Password = Password;
                    settings.IgnoreSslErrors = IgnoreSslErrors;
                    settings.UseWindowsCredential = UseWindowsCredential;
                    settings.Company = Company;
                    // If saving raises the manager's Updated, the connection drops any old client
                    // here, so the Connect below builds a client from the values just saved.
                    _settingsManager.SaveSettings(settings);

                    // When Connect throws, the Publish below is skipped and the user stays on this
                    // step with the error shown.
                    _connection.Connect();
                    _eventAggregator.Publish(NextNavigationEvent);
                }
            });

            // Whether Next can run follows the changes of IsConnected.
            NextCommand = new ReactiveAsyncCommand(this.ObservableForProperty(vm => vm.IsConnected).Value());
            Notificator.RegisterCommand(NextCommand);
            NextCommand.RegisterAsyncAction(o => _eventAggregator.Publish(NextNavigationEvent));

            // The fields are filled after the commands are built, from the same stored settings
            // the connection reads.
            var stored = _settingsManager.LoadSettings();
            EasyProjectsRoot = stored.EasyProjectsRoot;
            UserName = stored.UserName;
            Password = stored.Password;
            IgnoreSslErrors = stored.IgnoreSslErrors;
            UseWindowsCredential = stored.UseWindowsCredential;
            Company = stored.Company;
        }

        public virtual ReactiveAsyncCommand ConnectCommand { get; set; }
        public virtual string EasyProjectsRoot { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual bool IgnoreSslErrors { get; set; }
        public virtual bool UseWindowsCredential { get; set; }
        public virtual string Company { get; set; }
        public virtual bool IsConnected { get; set; }
    }
}
