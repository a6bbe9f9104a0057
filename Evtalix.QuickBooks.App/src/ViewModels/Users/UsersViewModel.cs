/*
 * Runs the user wizard's four steps and steers between them through the event aggregator. On first
 * initialization it enables each later step from the previous stage's observable, names and chains
 * the steps, adds them in wizard order, routes every step's notificator to one notifications list
 * and activates the first step. Each activation publishes GoToDefaultView, which this class
 * answers with GoToEpConnection. GoToFinish hands results to the finish step, and any
 * NavigationEvent clears the notifications.
 */
using Evtalix.Framework.Ui.Navigation;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.Services;
using Evtalix.Services;
using Caliburn.Micro;
using ReactiveUI;

namespace Evtalix.QuickBooks.App.ViewModels.Users
{
    /// <summary>
    /// Conductor for the user-transfer wizard: connection to the web service, accounting
    /// connection, user selection, then results.
    /// </summary>
    public class UsersViewModel : NavigableConductor<IUsersNavigationEvent<IScreen>>,
        IHandle<UsersNavigationEvent.GoToFinish>,
        IHandle<UsersNavigationEvent.GoToDefaultView>,
        IHandle<GoToUsers>,
        IHandle<NavigationEvent>
    {
        private readonly EasyProjectsConnection _connection;
        private readonly IQBSession _qbSession;
        private readonly IEventAggregator _eventAggregator;

        public UsersViewModel(EasyProjectsConnection connection, IQBSession qbSession, IEventAggregator eventAggregator)
        {
            _connection = connection;
            _qbSession = qbSession;
            _eventAggregator = eventAggregator;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // This must come before OnActivate publishes GoToDefaultView. Screen.Activate runs
            // OnInitialize first, so this class is already subscribed when its own message
            // arrives.
            _eventAggregator.Subscribe(this);

            // The QuickBooks step's IsEnabled follows every value _connection.Connected emits, and
            // the users step's follows each value from _qbSession.SessionOpened.
            _connection.Connected.BindTo(this, v => v.QBConnectionViewModel.IsEnabled);
            _qbSession.SessionOpened.BindTo(this, v => v.EPUsersStepViewModel.IsEnabled);

            DisplayName = Resources.UsersView_Header;
            EPConnectionViewModel.DisplayName = Resources.EasyProjects_StepName;
            QBConnectionViewModel.DisplayName = Resources.QuickBooks_StepName;
            EPUsersStepViewModel.DisplayName = Resources.UsersView_Users_StepName;
            FinishStepViewModel.DisplayName = Resources.Finish_StepName;

            // Only the two connection steps get a Next event here: the first leads to the
            // QuickBooks connection and the second to the users step.
            EPConnectionViewModel.NextNavigationEvent = new UsersNavigationEvent.GoToQbConnection();
            QBConnectionViewModel.NextNavigationEvent = new UsersNavigationEvent.GoToEPUsers();

            // The order of Items is the wizard order, and DeactivateItem depends on it when it
            // picks the neighbouring step.
            Items.Add(EPConnectionViewModel);
            Items.Add(QBConnectionViewModel);
            Items.Add(EPUsersStepViewModel);
            Items.Add(FinishStepViewModel);

            NotificationsViewModel.Subscribe(EPConnectionViewModel.Notificator);
            NotificationsViewModel.Subscribe(QBConnectionViewModel.Notificator);
            NotificationsViewModel.Subscribe(EPUsersStepViewModel.Notificator);
            NotificationsViewModel.Subscribe(FinishStepViewModel.Notificator);

            ActivateItem(EPConnectionViewModel);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _eventAggregator.Publish(new UsersNavigationEvent.GoToDefaultView());
        }

        public override void DeactivateItem(IScreen item, bool close)
        {
            // Steps are never closed, so they keep their state.
            base.DeactivateItem(item, false);
            // Only leaving the active step moves the wizard, to the step before it or else the one
            // after. For example, leaving the finish step (index 3) activates the users step
            // (index 2), and leaving the first step (index 0) activates step 1.
            if (item == ActiveItem)
            {
                ChangeActiveItem(DetermineNextItemToActivate(Items, Items.IndexOf(item)), false);
            }
        }

        public virtual EPConnectionViewModel EPConnectionViewModel { get; set; }
        public virtual QBConnectionViewModel QBConnectionViewModel { get; set; }
        public virtual EPUsersStepViewModel EPUsersStepViewModel { get; set; }
        public virtual FinishStepViewModel FinishStepViewModel { get; set; }
        public virtual NotificationsViewModel NotificationsViewModel { get; set; }

        public virtual void Handle(UsersNavigationEvent.GoToFinish message)
        {
            // The results are set before activation, so the finish step already holds them when it
            // is shown.
            FinishStepViewModel.Results = message.ObjectsResult;
            ActivateItem(FinishStepViewModel);
        }

        public virtual void Handle(UsersNavigationEvent.GoToDefaultView message)
        {
            _eventAggregator.Publish(new UsersNavigationEvent.GoToEpConnection());
        }

        public virtual void Handle(GoToUsers message)
        {
            _eventAggregator.Publish(new UsersNavigationEvent.GoToDefaultView());
        }

        public virtual void Handle(NavigationEvent message)
        {
            NotificationsViewModel.Clear();
        }
    }
}
