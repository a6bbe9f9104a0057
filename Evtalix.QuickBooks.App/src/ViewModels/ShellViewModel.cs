/*
 * Main window conductor. It shows one screen at a time between the toolbar and footer, starting
 * with the dashboard. Each GoTo message switches to its screen through Show, which pushes the
 * screen being left onto a history stack. GoToBack first lets the active wizard step back and pops
 * the history only when the wizard cannot go back. Every activation also sets whether the toolbar
 * shows its back button.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels.Customers;
using Evtalix.QuickBooks.App.ViewModels.TimeEntries;
using Evtalix.QuickBooks.App.ViewModels.Users;

namespace Evtalix.QuickBooks.App.ViewModels
{
    /// <summary>
    /// The main window: the toolbar, the footer and the screen between them, the dashboard first.
    /// The navigation messages open their screen; GoToBack walks the shown wizard back, then the
    /// screens shown before.
    /// </summary>
    public class ShellViewModel : Conductor<IScreen>.Collection.OneActive,
        IHandle<GoToDashboard>, IHandle<GoToTimeEntries>, IHandle<GoToUsers>, IHandle<GoToCustomers>, IHandle<GoToBack>
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Screens left through Show, most recent on top. The same screen can appear many times:
        /// Dashboard, Users, Dashboard, Users leaves Dashboard, Users, Dashboard.
        /// </summary>
        private readonly Stack<IScreen> _history = new Stack<IScreen>();

        public ShellViewModel(IEventAggregator eventAggregator, ToolbarViewModel toolbar, FooterViewModel footer,
            DashboardViewModel dashboard, TimeEntriesViewModel timeEntries, UsersViewModel users, CustomersViewModel customers)
        {
            _eventAggregator = eventAggregator;
            Toolbar = toolbar;
            Footer = footer;
            Dashboard = dashboard;
            TimeEntries = timeEntries;
            Users = users;
            Customers = customers;
        }

        public virtual ToolbarViewModel Toolbar { get; private set; }
        public virtual FooterViewModel Footer { get; private set; }
        public virtual DashboardViewModel Dashboard { get; private set; }
        public virtual TimeEntriesViewModel TimeEntries { get; private set; }
        public virtual UsersViewModel Users { get; private set; }
        public virtual CustomersViewModel Customers { get; private set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            DisplayName = Resources.MainWindowView_Header;
            // Registers the IHandle implementations, so the GoTo messages published anywhere reach
            // this conductor.
            _eventAggregator.Subscribe(this);
            // Toolbar and footer are activated directly rather than as conductor items, so
            // switching screens never deactivates them.
            Toolbar.Activate();
            Footer.Activate();
            // Goes through the ActivateItem override, so the back button starts hidden.
            ActivateItem(Dashboard);
        }

        public virtual void Handle(GoToDashboard message)
        {
            Show(Dashboard);
        }

        public virtual void Handle(GoToTimeEntries message)
        {
            Show(TimeEntries);
        }

        public virtual void Handle(GoToUsers message)
        {
            Show(Users);
        }

        public virtual void Handle(GoToCustomers message)
        {
            Show(Customers);
        }

        public virtual void Handle(GoToBack message)
        {
            // Example: from the dashboard the user opens Customers, and the history holds the
            // dashboard. At the wizard's first step GoBack returns false, so the dashboard is
            // popped. With an empty history nothing happens.
            var wizard = ActiveItem as NavigableConductor;
            if ((wizard == null || !wizard.GoBack()) && _history.Count > 0)
            {
                // ActivateItem is used rather than Show, so the screen left is not pushed again
                // and going back cannot loop.
                ActivateItem(_history.Pop());
            }
        }

        public override void ActivateItem(IScreen item)
        {
            base.ActivateItem(item);
            // Set after the base call, so ActiveItem is already the new screen.
            Toolbar.DisplayBackButton = ActiveItem != Dashboard;
        }

        private void Show(IScreen screen)
        {
            // Opening the screen already shown adds no history entry.
            if (screen == ActiveItem)
            {
                return;
            }
            // The screen left is only deactivated and kept among the conductor's items, so going
            // back to it finds it as it was left.
            _history.Push(ActiveItem);
            ActivateItem(screen);
        }
    }
}
