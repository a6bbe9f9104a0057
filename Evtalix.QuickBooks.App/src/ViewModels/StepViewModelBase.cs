using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.Helpers.Command;
using Evtalix.Framework.Ui.Navigation;
using Evtalix.QuickBooks.App.Helpers;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels
{
    /// <summary>
    /// A wizard step: its Next command and the event that leads on, the notificator its commands
    /// report their errors to, and the busy watcher its work holds a ticket of.
    /// </summary>
    public class StepViewModelBase : ViewModelBase
    {
        public StepViewModelBase()
        {
            Notificator = new Notificator();
            BusyWatcher = new BusyWatcher();
            IsEnabled = true;
        }

        public virtual ReactiveAsyncCommand NextCommand { get; set; }

        public virtual NavigationEvent NextNavigationEvent { get; set; }

        public virtual Notificator Notificator { get; private set; }

        public virtual BusyWatcher BusyWatcher { get; private set; }

        public virtual bool IsEnabled { get; set; }
    }
}
