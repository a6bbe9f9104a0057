/*
 * Backs the application toolbar. It exposes commands that open the about, license and report-a-bug
 * dialogs modally and the help window non-modally, and two commands that publish back and
 * back-to-dashboard events on the event aggregator. OnInitialize builds the commands and registers
 * the instance with the aggregator, so each command property throws until initialization has run.
 * HasOptions, DisplayBackButton and OptionsButtonIsChecked are change-notifying flags for the view
 * to bind.
 */
using System;
using System.Windows;
using System.Reactive.Linq;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.QuickBooks.App.Navigation;
using Caliburn.Micro;
using NullGuard;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels
{
    public class ToolbarViewModel : ViewModelBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private ReactiveCommand _openAbout;
        private ReactiveCommand _openHelp;
        private ReactiveCommand _openReportABug;
        private ReactiveCommand _openLicense;
        private ReactiveCommand _backCommand;
        private ReactiveCommand _backToDashboardCommand;
        /// <summary>
        /// Null until OnInitialize assigns it, so reading it earlier throws
        /// InvalidOperationException, and setting it to null throws ArgumentNullException. The same
        /// holds for the other five command properties below.
        /// </summary>
        [AllowNull]
        public virtual ReactiveCommand OpenAbout
        {
            get
            {
                if (_openAbout == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenAbout()' is null."); }
                return _openAbout;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenAbout()' to null."); }
                if (_openAbout == value) { return; }
                _openAbout = value;
                NotifyOfPropertyChange("OpenAbout");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand OpenHelp
        {
            get
            {
                if (_openHelp == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenHelp()' is null."); }
                return _openHelp;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenHelp()' to null."); }
                if (_openHelp == value) { return; }
                _openHelp = value;
                NotifyOfPropertyChange("OpenHelp");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand OpenReportABug
        {
            get
            {
                if (_openReportABug == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenReportABug()' is null."); }
                return _openReportABug;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenReportABug()' to null."); }
                if (_openReportABug == value) { return; }
                _openReportABug = value;
                NotifyOfPropertyChange("OpenReportABug");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand OpenLicense
        {
            get
            {
                if (_openLicense == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenLicense()' is null."); }
                return _openLicense;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::OpenLicense()' to null."); }
                if (_openLicense == value) { return; }
                _openLicense = value;
                NotifyOfPropertyChange("OpenLicense");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand BackCommand
        {
            get
            {
                if (_backCommand == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::BackCommand()' is null."); }
                return _backCommand;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::BackCommand()' to null."); }
                if (_backCommand == value) { return; }
                _backCommand = value;
                NotifyOfPropertyChange("BackCommand");
            }
        }
        [AllowNull]
        public virtual ReactiveCommand BackToDashboardCommand
        {
            get
            {
                if (_backToDashboardCommand == null) { throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::BackToDashboardCommand()' is null."); }
                return _backToDashboardCommand;
            }
            set
            {
                if (value == null) { throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveCommand Evtalix.QuickBooks.App.ViewModels.ToolbarViewModel::BackToDashboardCommand()' to null."); }
                if (_backToDashboardCommand == value) { return; }
                _backToDashboardCommand = value;
                NotifyOfPropertyChange("BackToDashboardCommand");
            }
        }
        private bool _hasOptions;
        /// <summary>
        /// This flag and the two below raise a change notification only when the new value differs.
        /// </summary>
        public virtual bool HasOptions
        {
            get { return _hasOptions; }
            set
            {
                if (_hasOptions == value) { return; }
                _hasOptions = value;
                NotifyOfPropertyChange("HasOptions");
            }
        }
        private bool _displayBackButton;
        public virtual bool DisplayBackButton
        {
            get { return _displayBackButton; }
            set
            {
                if (_displayBackButton == value) { return; }
                _displayBackButton = value;
                NotifyOfPropertyChange("DisplayBackButton");
            }
        }
        private bool _optionsButtonIsChecked;
        public virtual bool OptionsButtonIsChecked
        {
            get { return _optionsButtonIsChecked; }
            set
            {
                if (_optionsButtonIsChecked == value) { return; }
                _optionsButtonIsChecked = value;
                NotifyOfPropertyChange("OptionsButtonIsChecked");
            }
        }

        /// <summary>
        /// Leaves _eventAggregator and _windowManager null. ToolbarViewDesignerModel builds on this
        /// constructor, and construction alone creates no commands.
        /// </summary>
        protected ToolbarViewModel()
        {
        }

        public ToolbarViewModel([AllowNull] IEventAggregator eventAggregator, [AllowNull] IWindowManager windowManager)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (windowManager == null)
            {
                throw new ArgumentNullException("windowManager");
            }
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            // Both flags already default to false, so these assignments change nothing and raise
            // no notification.
            HasOptions = false;
            DisplayBackButton = false;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Registers this instance with the aggregator at initialization, the same point at
            // which the commands below are created.
            _eventAggregator.Subscribe(this);

            OpenAbout = new ReactiveCommand();
            // About, license and report-a-bug use ShowDialog and block until their dialog closes,
            // while help below uses ShowWindow and does not block. Each execution resolves its
            // view model from IoC.
            OpenAbout.Subscribe(o => _windowManager.ShowDialog(IoC.Get<AboutViewModel>()));

            OpenHelp = new ReactiveCommand();
            OpenHelp.Subscribe(o => _windowManager.ShowWindow(IoC.Get<HelpViewModel>()));

            OpenLicense = new ReactiveCommand();
            OpenLicense.Subscribe(o => _windowManager.ShowDialog(IoC.Get<LicenseViewModel>()));

            OpenReportABug = new ReactiveCommand();
            OpenReportABug.Subscribe(o => _windowManager.ShowDialog(IoC.Get<ReportABugViewModel>()));

            BackCommand = new ReactiveCommand();
            // Back and back-to-dashboard only publish a new event; any navigation is left to
            // whatever handles GoToBack or GoToDashboard.
            BackCommand.Subscribe(o => _eventAggregator.Publish(new GoToBack()));

            BackToDashboardCommand = new ReactiveCommand();
            BackToDashboardCommand.Subscribe(o => _eventAggregator.Publish(new GoToDashboard()));
        }
    }

    /// <summary>
    /// Built through the protected constructor with no event aggregator or window manager; its only
    /// change is that HasOptions starts as true.
    /// </summary>
    public class ToolbarViewDesignerModel : ToolbarViewModel
    {
        public ToolbarViewDesignerModel()
        {
            HasOptions = true;
        }
    }
}
