/*
 * Conducts the customers workflow as four steps in Items order: Easy Projects connection,
 * QuickBooks connection, customer selection and finish. Each connection step's next event names
 * the following step. The QuickBooks step's enabled state follows the Easy Projects Connected
 * stream, and the customer step's follows the session's open state. Activating the view publishes
 * GoToDefaultView, which this class turns into GoToEpConnection, and GoToCustomers starts the same
 * chain. Every step's notifier feeds one notifications view, and any NavigationEvent clears it.
 */
using System;
using Evtalix.Framework.Ui.Navigation;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.Services;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using NullGuard;
using ReactiveUI;

namespace Evtalix.QuickBooks.App.ViewModels.Customers
{
    public class CustomersViewModel : NavigableConductor<ICustomersNavigationEvent<IScreen>>,
        IHandle<CustomersNavigationEvent.GoToFinish>, 
        IHandle<CustomersNavigationEvent.GoToDefaultView>, 
        IHandle<GoToCustomers>,
        IHandle<NavigationEvent>
    {
        private readonly EasyProjectsConnection _connection;
        private readonly IQBSession _qbSession;
        private readonly IMessageService _messageService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// OnInitialize needs the services, which stay null here; this constructor serves the
        /// designer subclass.
        /// </summary>
        public CustomersViewModel() { }

        public CustomersViewModel(
            EasyProjectsConnection connection,
            IQBSession qbSession,
            IMessageService messageService,
            IEventAggregator eventAggregator)
        {
            _messageService = messageService;
            _eventAggregator = eventAggregator;
            _connection = connection;
            _qbSession = qbSession;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _eventAggregator.Subscribe(this);

            // Enabled state tracks each emitted value, so a step is disabled again if its stream
            // later emits false.
            _connection.Connected.BindTo(this, v => v.QBConnectionViewModel.IsEnabled);
            _qbSession.SessionOpened.BindTo(this, v => v.EPCustomersStepViewModel.IsEnabled);

            DisplayName = Resources.CustomersView_Header;
            EPConnectionViewModel.DisplayName = Resources.EasyProjects_StepName;
            QBConnectionViewModel.DisplayName = Resources.QuickBooks_StepName;
            EPCustomersStepViewModel.DisplayName = Resources.CustomersView_Customers_StepName;
            FinishStepViewModel.DisplayName = Resources.Finish_StepName;

            // Only the two connection steps get a next event here; the finish step is reached
            // through the GoToFinish message.
            EPConnectionViewModel.NextNavigationEvent = new CustomersNavigationEvent.GoToQbConnection();
            QBConnectionViewModel.NextNavigationEvent = new CustomersNavigationEvent.GoToEPCustomers();

            // Insertion order fixes the step order, and DeactivateItem uses these index positions
            // to pick the neighbour to activate.
            Items.Add(EPConnectionViewModel);
            Items.Add(QBConnectionViewModel);
            Items.Add(EPCustomersStepViewModel);
            Items.Add(FinishStepViewModel);
            
            NotificationsViewModel.Subscribe(EPConnectionViewModel.Notificator);
            NotificationsViewModel.Subscribe(QBConnectionViewModel.Notificator);
            NotificationsViewModel.Subscribe(EPCustomersStepViewModel.Notificator);
            NotificationsViewModel.Subscribe(FinishStepViewModel.Notificator);

            ActivateItem(EPConnectionViewModel);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _eventAggregator.Publish(new CustomersNavigationEvent.GoToDefaultView());
        }

        public override void DeactivateItem(IScreen item, bool close)
        {
            // Always passes false for close, so a deactivated step stays in Items and keeps its
            // state. When it was the active step, the item chosen from its index position becomes
            // active instead.
            base.DeactivateItem(item, false);
            if (item == ActiveItem)
            {
                ChangeActiveItem(DetermineNextItemToActivate(Items, Items.IndexOf(item)), false);
            }
        }

        public virtual EPConnectionViewModel EPConnectionViewModel
        {
            get;
            set;
        }

        public virtual QBConnectionViewModel QBConnectionViewModel
        {
            get;
            set;
        }

        public virtual EPCustomersStepViewModel EPCustomersStepViewModel
        {
            get;
            set;
        }

        public virtual FinishStepViewModel FinishStepViewModel
        {
            get;
            set;
        }

        public virtual NotificationsViewModel NotificationsViewModel
        {
            get;
            set;
        }

        public virtual void Handle(CustomersNavigationEvent.GoToFinish message)
        {
            // Results are assigned before activation so they are in place when the finish step
            // activates.
            FinishStepViewModel.Results = message.ObjectsResult;
            ActivateItem(FinishStepViewModel);
        }

        public virtual void Handle(CustomersNavigationEvent.GoToDefaultView message)
        {
            // The default view is the Easy Projects connection step; this class only publishes
            // GoToEpConnection and does not handle it itself.
            _eventAggregator.Publish(new CustomersNavigationEvent.GoToEpConnection());
        }

        public virtual void Handle(GoToCustomers message)
        {
            _eventAggregator.Publish(new CustomersNavigationEvent.GoToDefaultView());
        }

        public virtual void Handle(NavigationEvent message)
        {
            // Any navigation event, of whatever kind, drops the current notifications.
            NotificationsViewModel.Clear();
        }
    }
}
