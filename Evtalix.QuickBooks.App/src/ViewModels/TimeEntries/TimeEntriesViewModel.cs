/*
 * Runs a five-step time-entry wizard as a Caliburn.Micro conductor: Easy Projects connection,
 * QuickBooks connection, tree view, preview and finish. The step and notification view models are
 * injected through properties and must all be set before OnInitialize. OnInitialize names the
 * steps, chains the first two with navigation events, adds the steps to Items in order, routes
 * each step's Notificator into NotificationsViewModel and activates the first step. Later
 * navigation arrives as aggregator messages. Preview and finish messages copy their payload into
 * the target step before activating it. Activation and GoToTimeEntries publish GoToDefaultView,
 * which is turned into GoToEpConnection.
 */
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Caliburn.Micro;
using NLog;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.Navigation;
using Evtalix.Framework.Ui.ViewModels.Framework;

namespace Evtalix.QuickBooks.App.ViewModels.TimeEntries
{
	using System;

	/// <summary>
	/// Each IHandle&lt;T&gt; interface has a matching Handle overload below; none receives messages
	/// until OnInitialize subscribes this instance.
	/// </summary>
	public class TimeEntriesViewModel : NavigableConductor<ITimeEntryNavigationEvent<IScreen>>, IHandle<TimeEntryNavigationEvent.GoToFinish>, IHandle<TimeEntryNavigationEvent.GoToPreview>, IHandle<TimeEntryNavigationEvent.GoToDefaultView>, IHandle<GoToTimeEntries>, IHandle<NavigationEvent>
	{
		/// <summary>
		/// Only the injecting constructor assigns this field, so objects built with the
		/// parameterless constructor, such as the designer subclass, have no aggregator.
		/// </summary>
		private readonly IEventAggregator _eventAggregator;
		private EPConnectionViewModel _epConnectionViewModel;
		private QBConnectionViewModel _qbConnectionViewModel;
		private EPTreeViewStepViewModel _epTreeViewStepViewModel;
		private PreviewStepViewModel _previewStepViewModel;
		private FinishStepViewModel _finishStepViewModel;
		private NotificationsViewModel _notificationsViewModel;

		/// <summary>
		/// The six step properties share one pattern: the getter throws until a value is set, and
		/// the setter rejects null and ignores the same instance. OnInitialize reads all six, so
		/// every one must be assigned first.
		/// </summary>
		public virtual EPConnectionViewModel EPConnectionViewModel
		{
			get
			{
				if (this._epConnectionViewModel == null) throw new InvalidOperationException("EPConnectionViewModel is not set.");
				return this._epConnectionViewModel;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(this._epConnectionViewModel, value)) return;
				this._epConnectionViewModel = value;
				this.NotifyOfPropertyChange("EPConnectionViewModel");
			}
		}

		public virtual QBConnectionViewModel QBConnectionViewModel
		{
			get
			{
				if (this._qbConnectionViewModel == null) throw new InvalidOperationException("QBConnectionViewModel is not set.");
				return this._qbConnectionViewModel;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(this._qbConnectionViewModel, value)) return;
				this._qbConnectionViewModel = value;
				this.NotifyOfPropertyChange("QBConnectionViewModel");
			}
		}

		public virtual EPTreeViewStepViewModel EPTreeViewStepViewModel
		{
			get
			{
				if (this._epTreeViewStepViewModel == null) throw new InvalidOperationException("EPTreeViewStepViewModel is not set.");
				return this._epTreeViewStepViewModel;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(this._epTreeViewStepViewModel, value)) return;
				this._epTreeViewStepViewModel = value;
				this.NotifyOfPropertyChange("EPTreeViewStepViewModel");
			}
		}

		public virtual PreviewStepViewModel PreviewStepViewModel
		{
			get
			{
				if (this._previewStepViewModel == null) throw new InvalidOperationException("PreviewStepViewModel is not set.");
				return this._previewStepViewModel;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(this._previewStepViewModel, value)) return;
				this._previewStepViewModel = value;
				this.NotifyOfPropertyChange("PreviewStepViewModel");
			}
		}

		public virtual FinishStepViewModel FinishStepViewModel
		{
			get
			{
				if (this._finishStepViewModel == null) throw new InvalidOperationException("FinishStepViewModel is not set.");
				return this._finishStepViewModel;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(this._finishStepViewModel, value)) return;
				this._finishStepViewModel = value;
				this.NotifyOfPropertyChange("FinishStepViewModel");
			}
		}

		public virtual NotificationsViewModel NotificationsViewModel
		{
			get
			{
				if (this._notificationsViewModel == null) throw new InvalidOperationException("NotificationsViewModel is not set.");
				return this._notificationsViewModel;
			}

			set
			{
				if (value == null) throw new ArgumentNullException("value");
				if (ReferenceEquals(this._notificationsViewModel, value)) return;
				this._notificationsViewModel = value;
				this.NotifyOfPropertyChange("NotificationsViewModel");
			}
		}

		public TimeEntriesViewModel()
		{
		}

		public TimeEntriesViewModel(IEventAggregator eventAggregator)
		{
			if (eventAggregator == null)
			{
				throw new ArgumentNullException("eventAggregator");
			}

			_eventAggregator = eventAggregator;
		}

		protected override void OnInitialize()
		{
			AnotarLogger.Trace("Method: 'Void OnInitialize()'. Line: ~58. ");
			base.OnInitialize();
			// Subscribing here is what routes the Handle messages below to this instance.
			_eventAggregator.Subscribe(this);
			DisplayName = Resources.TimeEntriesView_Header;

			EPConnectionViewModel.DisplayName = Resources.EasyProjects_StepName;
			QBConnectionViewModel.DisplayName = Resources.QuickBooks_StepName;
			EPTreeViewStepViewModel.DisplayName = Resources.TimeEntriesView_TimeEntries_StepName;
			PreviewStepViewModel.DisplayName = Resources.TimeEntriesView_Preview_StepName;
			FinishStepViewModel.DisplayName = Resources.Finish_StepName;

			// Only the two connection steps get a NextNavigationEvent here: EP connection leads to
			// QB connection, and QB connection leads to the tree view. Preview and finish are
			// reached only through their Handle methods.
			EPConnectionViewModel.NextNavigationEvent = new TimeEntryNavigationEvent.GoToQbConnection();
			QBConnectionViewModel.NextNavigationEvent = new TimeEntryNavigationEvent.GoToEpTreeView();

			// Insertion order sets each step's index in Items, and DeactivateItem passes that
			// index to DetermineNextItemToActivate.
			Items.Add(EPConnectionViewModel);
			Items.Add(QBConnectionViewModel);
			Items.Add(EPTreeViewStepViewModel);
			Items.Add(PreviewStepViewModel);
			Items.Add(FinishStepViewModel);

			// After these five calls, messages from any step's Notificator reach
			// NotificationsViewModel, which NavigationEvent handling clears.
			NotificationsViewModel.Subscribe(EPConnectionViewModel.Notificator);
			NotificationsViewModel.Subscribe(QBConnectionViewModel.Notificator);
			NotificationsViewModel.Subscribe(EPTreeViewStepViewModel.Notificator);
			NotificationsViewModel.Subscribe(PreviewStepViewModel.Notificator);
			NotificationsViewModel.Subscribe(FinishStepViewModel.Notificator);

			ActivateItem(EPConnectionViewModel);
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Each activation publishes GoToDefaultView. This class's own handler converts that
			// into GoToEpConnection.
			_eventAggregator.Publish(new TimeEntryNavigationEvent.GoToDefaultView());
		}

		public override void DeactivateItem(IScreen item, bool close)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// The caller's close flag is ignored, because the base method always receives false.
			// If the deactivated step was active, a replacement is chosen from its index in Items.
			base.DeactivateItem(item, false);
			if (item == ActiveItem)
			{
				ChangeActiveItem(DetermineNextItemToActivate(Items, Items.IndexOf(item)), false);
			}
		}

		public virtual void Handle(TimeEntryNavigationEvent.GoToPreview message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// The QuickBooks data from the message is copied before ActivateItem, so the preview
			// step already holds its data when it is activated.
			PreviewStepViewModel.QBItemsServices = message.QBItemsServices;
			PreviewStepViewModel.QBCustomers = message.QbCustomers;
			PreviewStepViewModel.QBEmployees = message.QbEmployees;
			PreviewStepViewModel.QBTimeTrackings = message.QbTimeTrackings;
			PreviewStepViewModel.QBJobs = message.QBJobs;
			ActivateItem(PreviewStepViewModel);
		}

		public virtual void Handle(TimeEntryNavigationEvent.GoToFinish message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// The finish step gets its results from the message before activation, in the same way
			// as the preview step.
			FinishStepViewModel.Results = message.ObjectsResult;
			ActivateItem(FinishStepViewModel);
		}

		public virtual void Handle(TimeEntryNavigationEvent.GoToDefaultView message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// This message is never handled by switching items directly. It republishes
			// GoToEpConnection through the aggregator so that every subscriber, not just this
			// conductor, sees the move to the first step.
			_eventAggregator.Publish(new TimeEntryNavigationEvent.GoToEpConnection());
		}

		public virtual void Handle(GoToTimeEntries message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// GoToTimeEntries goes through the same path as activation: GoToDefaultView, then
			// GoToEpConnection.
			_eventAggregator.Publish(new TimeEntryNavigationEvent.GoToDefaultView());
		}

		public virtual void Handle(NavigationEvent message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			// Any NavigationEvent empties the notification list, whatever its destination.
			NotificationsViewModel.Clear();
		}

		/// <summary>
		/// The logger is named after this class's full type name, and OnInitialize uses it for
		/// trace output.
		/// </summary>
		private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.App.ViewModels.TimeEntries.TimeEntriesViewModel");
	}

	/// <summary>
	/// Design-time model that fills Items with three placeholder ViewModelBase screens. It sets
	/// none of the step properties and has no aggregator.
	/// </summary>
	public class TimeEntriesViewDesignerModel : TimeEntriesViewModel
	{
		public TimeEntriesViewDesignerModel()
		{
			Items.Add(new ViewModelBase { DisplayName = "Connection" });
			Items.Add(new ViewModelBase { DisplayName = "Data" });
			Items.Add(new ViewModelBase { DisplayName = "Preview" });

			// Items[1] is the "Data" placeholder, so the middle entry is the active one.
			ActivateItem(Items[1]);
		}
	}
}
