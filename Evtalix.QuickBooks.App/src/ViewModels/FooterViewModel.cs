using System;
using Caliburn.Micro;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.Helpers.Command;
using Evtalix.QuickBooks.App.Helpers;
using Evtalix.QuickBooks.App.Properties;
using ReactiveUI;
using ReactiveUI.Xaml;
using NullGuard;


namespace Evtalix.QuickBooks.App.ViewModels
{
    public class FooterViewModel : ViewModelBase
    {
        private readonly ISoftwareService _softwareService;

        private ReactiveCommand updateCommand;
        /// <summary>
        /// Created in OnInitialize with no handler in this class; unlike the other properties, its
        /// setter is public.
        /// </summary>
        public virtual ReactiveCommand UpdateCommand
        {
            get { return this.updateCommand; }
            set
            {
                if (this.updateCommand == value)
                {
                    return;
                }

                this.updateCommand = value;
                this.NotifyOfPropertyChange("UpdateCommand");
            }
        }

        private bool showUpdateButton;
        public virtual bool ShowUpdateButton
        {
            get { return this.showUpdateButton; }
            private set
            {
                if (this.showUpdateButton == value)
                {
                    return;
                }
               
                this.showUpdateButton = value;
                this.NotifyOfPropertyChange("ShowUpdateButton");
            }
        }

        private string version;
        public virtual string Version
        {
            get { return this.version; }
            private set
            {
                // Ordinal comparison, so only an actual change of text raises the notification.
                if (!string.Equals(this.version, value, StringComparison.Ordinal))
                {
                    this.version = value;
                    this.NotifyOfPropertyChange("Version");
                }
            }
        }

        private string copyright;
        public virtual string Copyright
        {
            get { return this.copyright; }
            private set
            {
                if (!string.Equals(this.copyright, value, StringComparison.Ordinal))
                {
                    this.copyright = value;
                    this.NotifyOfPropertyChange("Copyright");
                }
            }
        }

        /// <summary>
        /// Leaves the service and all texts null, which the design-time subclass below relies on.
        /// </summary>
        public FooterViewModel()
        {
        }

        public FooterViewModel(ISoftwareService softwareService)
        {
            if (softwareService == null)
            {
                throw new ArgumentNullException("softwareService");
            }
            this._softwareService = softwareService;
            Version = this._softwareService.Version;

            // The year is read from the local clock when the footer is built and is not refreshed
            // afterwards.
            Copyright = string.Format(Resources.FooterView_Copyright, DateTime.Now.Year);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            this.UpdateCommand = new ReactiveCommand();

            // ObservableForProperty reports only later changes, not the current value, so the
            // current value is taken first: an update flagged before this point shows the button.
            ShowUpdateButton = this._softwareService.UpdateAvailable;
            // From here on, each change of UpdateAvailable on the service is written into
            // ShowUpdateButton.
            this._softwareService
                .ObservableForProperty(o => o.UpdateAvailable)
                .Value().BindTo(this, vm => vm.ShowUpdateButton);
        }
    }

    public class FooterViewDesignerModel : FooterViewModel
    {
        public FooterViewDesignerModel()
        {

        }
    }
}
