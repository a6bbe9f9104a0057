/*
 * Backs the dashboard screen by turning the current license from ILicenseService into visibility
 * and enabled flags, and exposes three commands. The constructor subscribes to changes of the
 * service's License property. OnInitialize builds the commands and runs BindData once, so the
 * flags follow both the starting license and any later replacement. Tile clicks are published
 * through the event aggregator, while the license and home-site commands open a dialog or start an
 * external process. The command properties throw if read before OnInitialize has assigned them.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.ViewModels.TimeEntries;
using Evtalix.QuickBooks.Services;
using Caliburn.Micro;
using NullGuard;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels
{
    public class DashboardViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Backing field for the _licenseService property; the constructor assigns it through that
        /// property.
        /// </summary>
        private ILicenseService _licenseService_;
        private ReactiveCommand _tileCommand;
        private ReactiveCommand _openHomeSiteCommand;
        private ReactiveCommand _openLicenseCommand;
        private bool _timeEntriesIsEnabled;
        private bool _usersIsEnabled;
        private bool _customersIsEnabled;
        private bool _showActivateTile;
        private bool _showIsActivatedTile;
        private bool _showTrialMode;
        private DateTime _expiresOn;
        /// <summary>
        /// The getter throws InvalidOperationException while the field is null, and the setter
        /// rejects null with ArgumentNullException. Assigning the same instance again returns early
        /// without a change notification.
        /// </summary>
        [AllowNull]
        public virtual ILicenseService _licenseService
        {
            get
            {
                if (_licenseService_ == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'Evtalix.Framework.Common.ILicenseService Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::_licenseService()' is null."); }
                return _licenseService_;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'Evtalix.Framework.Common.ILicenseService Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::_licenseService()' to null."); }
                if (_licenseService_ == value) { return; }
                _licenseService_ = value;
                NotifyOfPropertyChange("_licenseService");
            }
        }
        /// <summary>
        /// Null until OnInitialize assigns it, so a binding that reads this property,
        /// OpenHomeSiteCommand or OpenLicenseCommand earlier gets an InvalidOperationException.
        /// </summary>
        [AllowNull]
        public virtual ReactiveCommand TileCommand
        {
            get
            {
                if (_tileCommand == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::TileCommand()' is null."); }
                return _tileCommand;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::TileCommand()' to null."); }
                if (_tileCommand == value) { return; }
                _tileCommand = value;
                NotifyOfPropertyChange("TileCommand");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand OpenHomeSiteCommand
        {
            get
            {
                if (_openHomeSiteCommand == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::OpenHomeSiteCommand()' is null."); }
                return _openHomeSiteCommand;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::OpenHomeSiteCommand()' to null."); }
                if (_openHomeSiteCommand == value) { return; }
                _openHomeSiteCommand = value;
                NotifyOfPropertyChange("OpenHomeSiteCommand");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand OpenLicenseCommand
        {
            get
            {
                if (_openLicenseCommand == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::OpenLicenseCommand()' is null."); }
                return _openLicenseCommand;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.DashboardViewModel::OpenLicenseCommand()' to null."); }
                if (_openLicenseCommand == value) { return; }
                _openLicenseCommand = value;
                NotifyOfPropertyChange("OpenLicenseCommand");
            }
        }
        /// <summary>
        /// Each flag setter raises a change notification only when the value actually differs.
        /// BindData sets all of these flags from the license.
        /// </summary>
        public virtual bool TimeEntriesIsEnabled
        {
            get { return _timeEntriesIsEnabled; }
            set
            {
                if (_timeEntriesIsEnabled == value) { return; }
                _timeEntriesIsEnabled = value;
                NotifyOfPropertyChange("TimeEntriesIsEnabled");
            }
        }
        public virtual bool UsersIsEnabled
        {
            get { return _usersIsEnabled; }
            set
            {
                if (_usersIsEnabled == value) { return; }
                _usersIsEnabled = value;
                NotifyOfPropertyChange("UsersIsEnabled");
            }
        }
        public virtual bool CustomersIsEnabled
        {
            get { return _customersIsEnabled; }
            set
            {
                if (_customersIsEnabled == value) { return; }
                _customersIsEnabled = value;
                NotifyOfPropertyChange("CustomersIsEnabled");
            }
        }
        public virtual bool ShowActivateTile
        {
            get { return _showActivateTile; }
            set
            {
                if (_showActivateTile == value) { return; }
                _showActivateTile = value;
                NotifyOfPropertyChange("ShowActivateTile");
            }
        }
        public virtual bool ShowIsActivatedTile
        {
            get { return _showIsActivatedTile; }
            set
            {
                if (_showIsActivatedTile == value) { return; }
                _showIsActivatedTile = value;
                NotifyOfPropertyChange("ShowIsActivatedTile");
            }
        }
        public virtual bool ShowTrialMode
        {
            get { return _showTrialMode; }
            set
            {
                if (_showTrialMode == value) { return; }
                _showTrialMode = value;
                NotifyOfPropertyChange("ShowTrialMode");
            }
        }
        /// <summary>
        /// Compared with Equals, so assigning the same DateTime again raises no notification.
        /// </summary>
        public virtual DateTime ExpiresOn
        {
            get { return _expiresOn; }
            set
            {
                if (_expiresOn.Equals(value)) { return; }
                _expiresOn = value;
                NotifyOfPropertyChange("ExpiresOn");
            }
        }

        /// <summary>
        /// Every dependency is checked for null before any field is assigned or any subscription is
        /// made.
        /// </summary>
        public DashboardViewModel([AllowNull] IEventAggregator eventAggregator, [AllowNull] ILicenseService licenseService, [AllowNull] IWindowManager windowManager)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (licenseService == null)
            {
                throw new ArgumentNullException("licenseService");
            }
            if (windowManager == null)
            {
                throw new ArgumentNullException("windowManager");
            }
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            // Assigned before the subscription below, because that chain reads the service through
            // this property, which throws while the field is still null.
            _licenseService = licenseService;
            // Each change to the service's License property reruns BindData, so the flags follow a
            // newly assigned license.
            _licenseService
                .ObservableForProperty<ILicenseService,Evtalix.Framework.Licensing.ILicense>(vm => vm.License).Subscribe(o => BindData());
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            DisplayName = Properties.Resources.MainWindowView_Header;

            // The commands are created here rather than in the constructor, so their properties
            // stay null, and throw on read, until the view model is initialized.
            TileCommand = new ReactiveUI.Xaml.ReactiveCommand();
            // A parameter that is a Type is instantiated with Activator.CreateInstance, which
            // needs a public parameterless constructor, and the new object is published. Any other
            // parameter, null included, is published unchanged. For example,
            // typeof(TimeEntryNavigationEvent.GoToEpConnection) publishes a new GoToEpConnection.
            TileCommand.Subscribe(o =>
                _eventAggregator.Publish(o is Type ? Activator.CreateInstance((Type)o) : o));

            OpenHomeSiteCommand = new ReactiveUI.Xaml.ReactiveCommand();
            // Passes a fixed web address to Process.Start each time the command runs.
            OpenHomeSiteCommand.Subscribe(o => Process.Start("http://www.product-site.example/home"));

            OpenLicenseCommand = new ReactiveUI.Xaml.ReactiveCommand();
            // Resolves LicenseViewModel from IoC on each execution and shows it with ShowDialog,
            // so the handler blocks until the dialog closes.
            OpenLicenseCommand.Subscribe(o => _windowManager.ShowDialog(IoC.Get<LicenseViewModel>()));

            // Runs here for the license present at initialization; later changes arrive through
            // the constructor's subscription.
            BindData();
        }

        private void BindData()
        {
            // Chained assignment evaluates right to left: UsersIsEnabled receives !IsFree first,
            // and each outer property receives the same value. A free license sets all four to
            // false and ShowActivateTile to true; a non-free license does the reverse.
            ShowIsActivatedTile = TimeEntriesIsEnabled = CustomersIsEnabled = UsersIsEnabled = !_licenseService.License.IsFree;
            ShowActivateTile = _licenseService.License.IsFree;
            // ExpiresOn and ShowTrialMode are copied whatever IsFree is, so a free license still
            // sets them.
            ExpiresOn = _licenseService.License.ExpiredDate;
            ShowTrialMode = _licenseService.License.IsTrial;
        }
    }
}
