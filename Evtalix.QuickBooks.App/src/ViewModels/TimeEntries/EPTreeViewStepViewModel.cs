/*
 * Loads users, projects, tasks, customers and time logs through the connection for a chosen date
 * range and user. It arranges them into a customer, project, task and time-entry tree, and pairs
 * each node with a QB customer or job. Loads run off the UI thread as async-command actions,
 * serialised by one lock. They reuse the cached connection lists unless Refresh clears them, while
 * QB jobs, QB customers and time logs are fetched on every load. A node's mapping comes from the
 * mapping service or, failing that, from matching full names down the tree, and changing a node's
 * mapping re-walks its subtree. The Next command records every node's mapping, gathers the
 * selected time entries, checks the license count and publishes the preview navigation event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Evtalix.Framework;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Model;
using Evtalix.QuickBooks.App.Models.QBImport;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Mapping;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices.Contracts;
using Evtalix.Services;
using Caliburn.Micro;
using EvbeVel.Exceptions;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.TimeEntries
{
    [PropertyChanged.DoNotNotify]
    public class EPTreeViewStepViewModel : StepViewModelBase
    {
        /// <summary>
        /// Trace and error logger; the trace strings carry fixed method names, so they stay
        /// accurate only while those methods keep their signatures.
        /// </summary>
        private static readonly NLog.Logger AnotarLogger = NLog.LogManager.GetLogger("Evtalix.QuickBooks.App.ViewModels.TimeEntries.EPTreeViewStepViewModel");
        /// <summary>
        /// Used by OnInitialize when the saved settings hold no date-range choice.
        /// </summary>
        protected static readonly DateRangeType DefaultDateRange = DateRangeType.CurrentWeek;
        private readonly EasyProjectsConnection _connection;
        private readonly IQBSession _qbSession;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        private readonly Properties.IQbAppSettingsManager _appSettingsManager;
        /// <summary>
        /// Root customer groups shown in the view; replaced as a whole at the end of each
        /// successful load, and set to null when the connection is offline.
        /// </summary>
        private IList<CustomerGroup> _taskTreeRoots;
        /// <summary>
        /// Connection lists cached between loads; a null list is fetched again by
        /// BindTimeEntryData, so RefreshAllData nulls these four to force a full reload.
        /// </summary>
        private IList<User> _users;
        private IList<Project> _projects;
        private IList<Task> _tasks;
        private IList<Customer> _customers;
        /// <summary>
        /// QB lists, refetched on every load; the mapping lookups search them by full name, so they
        /// must be filled before the tree query runs.
        /// </summary>
        private IList<IQBJob> _QBJobs;
        private IList<IQBCustomer> _QBCustomers;
        private User _selectedUser;
        private DateRangeType _selectedDateRange;
        private DateTime? _fromDate;
        private DateTime? _toDate;
        private ReactiveAsyncCommand _refreshCommand;
        private ReactiveAsyncCommand _bindCommand;
        /// <summary>
        /// Lock taken around both Refresh and range/user-triggered loads, so only one
        /// BindTimeEntryData runs at a time.
        /// </summary>
        private readonly object _loadSync = new object();
        /// <summary>
        /// Tri-state header checkbox: true or false when every root group agrees, null when they
        /// differ.
        /// </summary>
        private bool? _allIsSelected;

        #region Public Properties

        /// <summary>
        /// Assigned only from BindTimeEntryData once the tree is complete, so the view never sees a
        /// half-built tree.
        /// </summary>
        public virtual IList<CustomerGroup> TaskTreeRoots
        {
            get { return _taskTreeRoots; }
            set
            {
                if (_taskTreeRoots == value)
                    return;

                _taskTreeRoots = value;
                NotifyOfPropertyChange(() => TaskTreeRoots);
            }
        }

        public virtual IList<User> Users
        {
            get { return _users; }
            protected set
            {
                if (_users == value)
                    return;

                _users = value;
                NotifyOfPropertyChange(() => Users);
            }
        }

        public virtual IList<Project> Projects
        {
            get { return _projects; }
            protected set
            {
                if (_projects == value)
                    return;

                _projects = value;
                NotifyOfPropertyChange(() => Projects);
            }
        }

        public virtual IList<Task> Tasks
        {
            get { return _tasks; }
            protected set
            {
                if (_tasks == value)
                    return;

                _tasks = value;
                NotifyOfPropertyChange(() => Tasks);
            }
        }

        public virtual IList<Customer> Customers
        {
            get { return _customers; }
            protected set
            {
                if (_customers == value)
                    return;

                _customers = value;
                NotifyOfPropertyChange(() => Customers);
            }
        }

        public virtual IList<IQBJob> QBJobs
        {
            get { return _QBJobs; }
            protected set
            {
                if (_QBJobs == value)
                    return;

                _QBJobs = value;
                NotifyOfPropertyChange(() => QBJobs);
            }
        }

        public virtual IList<IQBCustomer> QBCustomers
        {
            get { return _QBCustomers; }
            protected set
            {
                if (_QBCustomers == value)
                    return;

                _QBCustomers = value;
                NotifyOfPropertyChange(() => QBCustomers);
            }
        }

        /// <summary>
        /// A null user means time logs of every user are loaded; a new value triggers a reload
        /// through the subscription in OnInitialize.
        /// </summary>
        public virtual User SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                if (_selectedUser == value)
                    return;

                _selectedUser = value;
                NotifyOfPropertyChange(() => SelectedUser);
            }
        }

        /// <summary>
        /// Changing this reloads data, except that switching to Custom waits until both FromDate
        /// and ToDate are set.
        /// </summary>
        public virtual DateRangeType SelectedDateRange
        {
            get { return _selectedDateRange; }
            set
            {
                if (_selectedDateRange == value)
                    return;

                _selectedDateRange = value;
                NotifyOfPropertyChange(() => SelectedDateRange);
            }
        }

        /// <summary>
        /// Only meaningful for the Custom range; a change reloads only while the range is Custom
        /// and ToDate is also set.
        /// </summary>
        public virtual DateTime? FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate == value)
                    return;

                _fromDate = value;
                NotifyOfPropertyChange(() => FromDate);
            }
        }

        /// <summary>
        /// Mirror of FromDate: a change reloads only under the Custom range with FromDate set.
        /// </summary>
        public virtual DateTime? ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate == value)
                    return;

                _toDate = value;
                NotifyOfPropertyChange(() => ToDate);
            }
        }

        /// <summary>
        /// Created in OnInitialize, so reading it before initialisation throws; OnActivate depends
        /// on initialisation having run first.
        /// </summary>
        public virtual ReactiveAsyncCommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null) throw new InvalidOperationException("[NullGuard] Return value of property 'ReactiveUI.Xaml.ReactiveAsyncCommand Evtalix.QuickBooks.App.ViewModels.TimeEntries.EPTreeViewStepViewModel::RefreshCommand()' is null.");

                return _refreshCommand;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'ReactiveUI.Xaml.ReactiveAsyncCommand Evtalix.QuickBooks.App.ViewModels.TimeEntries.EPTreeViewStepViewModel::RefreshCommand()' to null.");

                if (_refreshCommand == value)
                    return;

                _refreshCommand = value;
                NotifyOfPropertyChange(() => RefreshCommand);
            }
        }

        /// <summary>
        /// Setting true or false pushes that value to every root group via SelectAll; setting null
        /// does nothing to the groups.
        /// </summary>
        public virtual bool? AllIsSelected
        {
            get { return _allIsSelected; }
            set
            {
                if (_allIsSelected == value)
                    return;

                _allIsSelected = value;
                NotifyOfPropertyChange(() => AllIsSelected);
            }
        }

        #endregion

        #region .ctors

        #pragma warning disable 0612, 1591
        /// <summary>
        /// Sets none of the dependencies; the loading, mapping and preview paths all dereference
        /// them, so an instance built this way cannot load data.
        /// </summary>
        public EPTreeViewStepViewModel()
        {}

      #pragma warning restore 0612, 1591

        public EPTreeViewStepViewModel(
            EasyProjectsConnection connection,
            IQBSession qbSession,
            IEventAggregator eventAggregator,
            ILicenseService licenseService,
            Properties.IQbAppSettingsManager appSettingsManager)
        {
            if (connection == null) throw new ArgumentNullException("connection", "[NullGuard] connection is null.");
            if (qbSession == null) throw new ArgumentNullException("qbSession", "[NullGuard] qbSession is null.");
            if (eventAggregator == null) throw new ArgumentNullException("eventAggregator", "[NullGuard] eventAggregator is null.");
            if (licenseService == null) throw new ArgumentNullException("licenseService", "[NullGuard] licenseService is null.");
            if (appSettingsManager == null) throw new ArgumentNullException("appSettingsManager", "[NullGuard] appSettingsManager is null.");

            AnotarLogger.Trace("Method: 'Void .ctor(EasyProjectsConnection, IQBSession, IEventAggregator, ILicenseService, IQbAppSettingsManager)'. Line: ~89. ");

            _connection = connection;
            _qbSession = qbSession;
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            _appSettingsManager = appSettingsManager;
            // Starts checked, matching GroupRow, whose rows also start selected.
            AllIsSelected = true;
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// Restores the saved range, wires property changes to reloads and builds the three
        /// commands. The saved values are applied before the subscriptions exist, so restoring them
        /// does not start a load; the first load comes from OnActivate.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            var appSettings = _appSettingsManager.LoadAppSettings();
       
            // A missing saved range falls back to the current week.
            SelectedDateRange = appSettings.TimeEntry_Import_DataRangeType ?? DefaultDateRange;
            FromDate = appSettings.TimeEntry_Import_DataFrom;
            ToDate = appSettings.TimeEntry_Import_DataTo;

            // Range change: for Custom, reload only if both dates are present; any other range
            // needs no dates. Loads go to the task pool so the UI thread is not blocked.
            this.ObservableForProperty(vm => vm.SelectedDateRange)
                .Where(x => (x.Value != DateRangeType.Custom) || (ToDate != null && FromDate != null))
                .ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(b => _bindCommand.Execute(null));

            // Under Custom, a new FromDate reloads only when ToDate is already set; outside Custom
            // the dates are ignored.
            this.ObservableForProperty(vm => vm.FromDate)
                .Where(x => SelectedDateRange == DateRangeType.Custom)
                .Where(x => ToDate != null)
                .ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(b => _bindCommand.Execute(null));

            this.ObservableForProperty(vm => vm.ToDate)
                .Where(x => SelectedDateRange == DateRangeType.Custom)
                .Where(x => FromDate != null)
                .ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(b => _bindCommand.Execute(null));

            // Any user change, including back to null, reloads with the new filter.
            this.ObservableForProperty(vm => vm.SelectedUser)
                .ObserveOn(TaskPoolScheduler.Default)
                .Subscribe(b => _bindCommand.Execute(null));


            // Header checkbox changes are applied on the dispatcher, since they set Selected on
            // rows bound to the view.
            this.ObservableForProperty(vm => vm.AllIsSelected)
                .ObserveOnDispatcher()
                .Subscribe(b => SelectAll(b.Value));

            // Next is enabled only while BusyWatcher reports not busy, i.e. while no load or
            // preview step holds a ticket.
            NextCommand = new ReactiveAsyncCommand(BusyWatcher.ObservableForProperty(p => p.IsBusy).Value().Select(v => !v));
            Notificator.RegisterCommand(NextCommand);
            NextCommand.RegisterAsyncAction(o => CollectDataAndGoToPreview());

            // Refresh shares Next's enablement, so neither can be started while a load holds a
            // BusyWatcher ticket.
            RefreshCommand = new ReactiveAsyncCommand(BusyWatcher.ObservableForProperty(p => p.IsBusy).Value().Select(v => !v));
            Notificator.RegisterCommand(RefreshCommand);
            // Refresh runs under the same lock as range-triggered loads, so the two never
            // interleave.
            RefreshCommand.RegisterAsyncAction(o => { lock (_loadSync) RefreshAllData(); });

            // A change of range or user reloads as this command's action, so what the load throws
            // reaches the notifications; one load runs at a time, so none clears the lists
            // another is reading.
            _bindCommand = new ReactiveAsyncCommand();
            // This command has no can-execute condition; overlapping requests wait on the lock
            // instead.
            Notificator.RegisterCommand(_bindCommand);
            _bindCommand.RegisterAsyncAction(o => { lock (_loadSync) BindTimeEntryData(); });
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Every activation reloads everything off the UI thread, including when the step is
            // revisited; as Refresh does, so a failed load reaches the step's notifications.
            RefreshCommand.Execute(null);
        }

        #endregion

        #region Private Methods

            /// <summary>
            /// Reads the settings, overwrites only the three range values and saves them back, so
            /// other settings are kept.
            /// </summary>
            private void StoreRangeSettings()
            {
                var appSettings = _appSettingsManager.LoadAppSettings();
                appSettings.TimeEntry_Import_DataRangeType = SelectedDateRange;
                appSettings.TimeEntry_Import_DataFrom = FromDate;
                appSettings.TimeEntry_Import_DataTo = ToDate;
                _appSettingsManager.SaveAppSettings(appSettings);
            }

            /// <summary>
            /// Clearing the four connection lists makes BindTimeEntryData refetch them; without
            /// this a load reuses the lists from the first one.
            /// </summary>
            private void RefreshAllData()
            {
                Users = null;
                Projects = null;
                Tasks = null;
                Customers = null;

                BindTimeEntryData();
            }

            /// <summary>
            /// Builds the whole tree for the current range and user. It fetches whatever connection
            /// lists are null, always refetches QB jobs, QB customers and time logs, and maps each
            /// node. It then prunes rows without time and publishes the tree. An offline connection
            /// leaves the tree null but still saves the range; any other exception is logged and
            /// rethrown to the calling command.
            /// </summary>
            public virtual void BindTimeEntryData()
            {
                try
                {
                    var sw = Stopwatch.StartNew();

                    AnotarLogger.Trace("Method: 'Void BindTimeEntryData()'. Line: ~175. ");

                    // Clears earlier messages so only this load's errors remain visible.
                    Notificator.Clear();

                    try
                    {
                        // Holding the ticket marks the step busy, which disables Next and Refresh
                        // until the using block ends.
                        using (BusyWatcher.GetTicket())
                        {
                            _connection.Connect();

                            if (Users == null)
                                Users = _connection.Users.All().ToList().Wait();

                            if (Projects == null)
                                Projects = _connection.Projects.All().ToList().Wait();

                            if (Tasks == null)
                                Tasks = _connection.Tasks.All().ToList().Wait();

                            if (Customers == null)
                                Customers = _connection.Users.GetCustomers().ToList().Wait();

                            // Only customer-job entries that carry a job are kept, ordered by full
                            // name for display.
                            QBJobs = _qbSession.CustomerJobsService.GetCustomerJobs().Where(c => c.Job != null).Select(c => c.Job).OrderBy(c => c.FullName).ToList();
                            QBCustomers = _qbSession.CustomerJobsService.GetCustomers().ToList();

                            // Turns the range choice and the custom dates into the bounds the
                            // time-log query takes.
                            var fromDate = DateTimeUtility.GetDateRangeFrom(SelectedDateRange, FromDate);
                            var toDate = DateTimeUtility.GetDateRangeTo(SelectedDateRange, ToDate);

                            var allTimeEntriesQuery = _connection.Tasks.GetTimeLogs(fromDate, toDate);
                            // The user filter is added to the query before it is materialised by
                            // ToList.
                            if (SelectedUser != null)
                            {
                                allTimeEntriesQuery = allTimeEntriesQuery.Where(t => t.UserId == SelectedUser.UserId);
                            }
                            var allTimeEntries = allTimeEntriesQuery.ToList().Wait();

                            // One customer group per customer plus an appended placeholder with an
                            // empty name. Under each group go its projects, then root tasks (no
                            // parent), then sub-tasks followed by the task's own time entries.
                            // Mapping lookups run for every node here, which is why QBJobs and
                            // QBCustomers are loaded first.
                            var treeItemsQuery =
                                    from customer in Customers.Union(new[] {new Customer {CustomerId = 0, Name = ""}})
                                    let mappingCustomer = GetMappingCustomer(customer)
                                    select new CustomerGroup
                                        {
                                            Id = customer.Id,
                                            Name = customer.Name,
                                            Phone = customer.Phone1,
                                            AltPhone = customer.Phone2,
                                            Fax = customer.Fax,
                                            Notes = customer.Description,
                                            Address1 = customer.Address1,
                                            Address2 = customer.Address2,
                                            QBObject = mappingCustomer,
                                            Childs = (from project in Projects.Where(project => project.CustomerId == customer.Id)
                                                    let mappingProject = GetMappingJobForProject(project)
                                                    select new ProjectGroup
                                                        {
                                                            Id = project.ProjectId,
                                                            Name = project.Name,
                                                            Description = project.Description,
                                                            QBObject = mappingProject,
                                                            Childs = (from rootTask in Tasks.Where(rootTask => rootTask.ProjectId == project.ProjectId && rootTask.ParentId == null)
                                                                    let taskJob = GetMappingJobForTask(rootTask)
                                                                    select new TaskGroup
                                                                    {
                                                                        Id = rootTask.Id,
                                                                        Name = rootTask.Name,
                                                                        Description = rootTask.Description,
                                                                        StartDate = rootTask.StartDate,
                                                                        EndDate = rootTask.EndDate,
                                                                        QBObject = taskJob,
                                                                        Childs = GetTaskChilds(taskJob, rootTask, Tasks, Users, allTimeEntries)
                                                                                 .Union(GetTaskTimeEntries(rootTask, Users, allTimeEntries)).ToList()
                                                                    }).ToList()
                                                         }).ToList()
                                    };
                            
                            // Materialising here runs every mapping lookup and the nested ToList
                            // calls once.
                            var treeItems = treeItemsQuery.ToList();

                            // Auto-mapping runs on the full tree before pruning, and needs the
                            // explicit mappings already set by the query.
                            UpdateAutoMappingTree(treeItems);
                            SubscribeForQBObjectChanges(treeItems);
                            // Drops any group whose subtree holds no time, e.g. a project whose
                            // tasks have no entries in the range.
                            RemoveGroupsWithEmptyDuration(treeItems);

                            // Only root groups report selection changes to the header checkbox.
                            treeItems.ForEach(a => a.ObservableForProperty(c => c.Selected).Subscribe(b => UpdateSelectedAll()));

                            TaskTreeRoots = treeItems;
                        }
                    }
                    catch (OfflineClientException) //allow to open form when we are offline to have possibility to change import mapping
                    {
                        // Offline, the tree is cleared but the step stays usable, and the range is
                        // still saved below.
                        TaskTreeRoots = null;
                    }

                    StoreRangeSettings();

                    sw.Stop();
                    Debug.WriteLine("EPTreeViewStepViewModel.BindTimeEntryData " + sw.ElapsedMilliseconds + "ms");
                }
                catch (Exception ex)
                {
                    if (AnotarLogger.IsErrorEnabled)
                        AnotarLogger.ErrorException("Exception occurred in 'Void BindTimeEntryData()'. ", ex);
                    // Rethrown so the async command running this load receives the failure.
                    throw;
                }
            }

            /// <summary>
            /// Lazily yields one time-entry row per log whose TaskId matches the task. Each log's
            /// user must occur exactly once in allUsers, otherwise Single throws and the whole load
            /// fails.
            /// </summary>
            private IEnumerable<GroupRow> GetTaskTimeEntries(Task task, IList<User> allUsers, IEnumerable<TimeEntry> allTimeEntries)
            {
               return from timeentry in allTimeEntries.Where(timeentry => timeentry.TaskId == task.TaskId)
                        select new TimeEntryGroup
                                   {
                                       Billable = timeentry.Billable,
                                       Duration = timeentry.Duration,
                                       EntryDate = timeentry.EntryDate,
                                       Description = timeentry.Description,
                                       Name = timeentry.Description,
                                       UserId = timeentry.UserId,
                                       UserName = allUsers.Single(u => u.Id == timeentry.UserId).Name,
                                       UserEmail = allUsers.Single(u => u.Id == timeentry.UserId).EMail
                                   };
            }

            /// <summary>
            /// Recursively builds sub-task rows for direct children of the task, each holding its
            /// own sub-tasks followed by its time entries. Sub-task rows carry no description or
            /// dates.
            /// </summary>
            private IEnumerable<GroupRow> GetTaskChilds(IQBJob parentJob, Task task, IList<Task> allTasks, IList<User> allUsers, IList<TimeEntry> allTimeEntries)
            {
                return from t in allTasks.Where(t => t.ParentId == task.TaskId && t.ParentId != null)
                       let taskJob = GetMappingJobForTask(t)
                       select new TaskGroup
                       {
                           Id = t.Id,
                           Name = t.Name,
                           QBObject = taskJob,
                           Childs = GetTaskChilds(taskJob, t, allTasks, allUsers, allTimeEntries)
                                    .Union(GetTaskTimeEntries(t, allUsers, allTimeEntries)).ToList()
                       };
            }
        
            /// <summary>
            /// Walks the tree removing rows whose DurationSum is zero and recursing into the rest.
            /// It iterates a copy because removing from the collection being enumerated would
            /// throw. The cast needs childs to be a list, which every Childs built here is.
            /// </summary>
            private void RemoveGroupsWithEmptyDuration(IEnumerable<GroupRow> childs)
            {
                var list = childs.ToList();
                foreach (var row in list)
                {
                    if (row.DurationSum == 0)
                        ((IList)childs).Remove(row);
                    else
                        RemoveGroupsWithEmptyDuration(row.Childs);
                }
            }

            /// <summary>
            /// Subscribes every node, descendants included, so a user's change of any node's QB
            /// object re-derives the auto mappings below it.
            /// </summary>
            protected virtual void SubscribeForQBObjectChanges(List<CustomerGroup> row)
            {
                foreach (var child in row.SelectMany(x => x.AllChildsWithSelf))
                {
                    child.ObservableForProperty(r => r.QBObject).Subscribe(change => GroupMappingChanged(change.Sender));
                }
            }

            /// <summary>
            /// Recomputes auto mappings beneath the group, using its explicit object or, if that is
            /// null, its auto-mapped one as the parent. The group's own auto mapping and the
            /// children's explicit mappings are left as they are.
            /// </summary>
            public virtual void GroupMappingChanged(GroupRow group)
            {
                if (group == null) throw new ArgumentNullException("group", "[NullGuard] group is null.");

                foreach (var child in group.Childs)
                {
                    UpdateAutoMappingTreeWalker(group.QBObject ?? group.AutoMappedQBObject, child);
                }
            }

            /// <summary>
            /// Starts the auto-mapping walk at each customer group; the parent argument is ignored
            /// for customer groups, so what is passed there has no effect.
            /// </summary>
            protected virtual void UpdateAutoMappingTree(List<CustomerGroup> groups)
            {
                foreach (var group in groups)
                {
                    UpdateAutoMappingTreeWalker(group.QBObject ?? group.AutoMappedQBObject, group);
                }
            }

            /// <summary>
            /// Customers are matched by their own name, while projects and tasks are matched as the
            /// parent's full name plus ":" plus their name. Each node then passes its explicit
            /// object, or else its auto one, down as the parent. Example: customer Alpha auto-maps
            /// to QB customer Alpha, project Site to job Alpha:Site, and task Design to
            /// Alpha:Site:Design.
            /// </summary>
            protected virtual void UpdateAutoMappingTreeWalker(IQBObject parentQbObject, GroupRow group)
            {
                var customer = group as CustomerGroup;
                if (customer != null)
                {
                    customer.AutoMappedQBObject = GetAutoMappingCustomer(customer);
                }

                if (group is ProjectGroup || group is TaskGroup)  
                {
                    group.AutoMappedQBObject = GetAutoMappingJobForProjectTask(parentQbObject, group);
                }

                foreach (var child in group.Childs)
                {
                    UpdateAutoMappingTreeWalker(group.QBObject ?? group.AutoMappedQBObject, child);
                }
            }

            /// <summary>
            /// Looks up the stored full name for this customer id and finds the QB customer with
            /// that full name. With no stored value nothing matches and null results; two QB
            /// customers with the same name make SingleOrDefault throw.
            /// </summary>
            private IQBCustomer GetMappingCustomer(Customer customer)
            {
                string mappedValue = _qbSession.MappingService.GetMappingItemValue(MappingItemObjectType.Customers, customer.Id);
                return QBCustomers.SingleOrDefault(c => mappedValue != null && c.FullName == mappedValue);
            }

            /// <summary>
            /// Same lookup for projects, searching QB jobs by the stored full name.
            /// </summary>
            private IQBJob GetMappingJobForProject(Project project)
            {
                string mappedValue = _qbSession.MappingService.GetMappingItemValue(MappingItemObjectType.Projects, project.ProjectId);
                return QBJobs.SingleOrDefault(c => mappedValue != null && c.FullName == mappedValue);
            }

            /// <summary>
            /// Same lookup for tasks, keyed by the task's Id.
            /// </summary>
            private IQBJob GetMappingJobForTask(Task task)
            {
                string mappedValue = _qbSession.MappingService.GetMappingItemValue(MappingItemObjectType.Tasks, task.Id);
                return QBJobs.SingleOrDefault(c => mappedValue != null && c.FullName == mappedValue);
            }

            /// <summary>
            /// The placeholder group (Id 0) is matched against a resource name rather than its
            /// empty name; every other group is matched by its own name.
            /// </summary>
            private IQBCustomer GetAutoMappingCustomer(CustomerGroup customer)
            {
                string name = customer.Id == 0 ? Resources.EPTreeViewStepView_EmptyCustomerName : customer.Name;
                return QBCustomers.SingleOrDefault(c => name != null && c.FullName == name);
            }

            /// <summary>
            /// Without a parent object there is no name to build, so nothing is auto-mapped below
            /// an unmapped parent.
            /// </summary>
            private IQBJob GetAutoMappingJobForProjectTask(IQBObject parentQbObject, GroupRow task)
            {
                if (parentQbObject == null) return null;

                return QBJobs.SingleOrDefault(c => c.FullName == parentQbObject.FullName + ":" + task.Name);
            }

            /// <summary>
            /// Collapses the root groups' selection states into the header state. Example: roots
            /// true, true, false give distinct {true, false}, count 2, so the header becomes null;
            /// roots true, true give {true} and the header becomes true.
            /// </summary>
            private void UpdateSelectedAll()
            {
                // Searching in distinct selection statuses is more appropriate than calculating total sum
                var selectionStatuses = TaskTreeRoots.Select(g => g.Selected).Distinct().ToList();

                if (selectionStatuses.Count == 3 || selectionStatuses.Count == 2)
                {
                    AllIsSelected = null;
                }
                else
                {
                    if (AllIsSelected != selectionStatuses[0])
                    {
                        AllIsSelected = selectionStatuses[0];
                    }
                }
            }

            /// <summary>
            /// Pushes a definite header value to the roots; null only reflects a mixed state, so it
            /// changes nothing.
            /// </summary>
            private void SelectAll(bool? isSelected)
            {
                if (isSelected == null)
                    return;
                else
                {
                    // Only roots whose state differs are set. Each change fires UpdateSelectedAll,
                    // which finds all roots agreeing and leaves the header value unchanged.
                    TaskTreeRoots.Where(c => c.Selected != isSelected).ToList()
                        .ForEach(c => c.Selected = isSelected.Value);
                }
            }

            /// <summary>
            /// Runs as Next's action while holding a busy ticket. It checks the license, collects
            /// the selected entries (recording every node's mapping on the way) and asks the import
            /// service for time-tracking data. It then saves the mappings and publishes the preview
            /// event. Exceptions thrown here end the step and reach the command.
            /// </summary>
            protected virtual void CollectDataAndGoToPreview()
            {
                using (BusyWatcher.GetTicket())
                {
                    Notificator.Clear();

                    var accountInfo = _connection.Account.GetAccountInfo().Wait();
                    // A non-trial license must cover the account's user count; for example, a
                    // quantity of 5 against an account allowing 7 users throws with both numbers.
                    if (!_licenseService.License.IsTrial && accountInfo.MaxUsersCount > _licenseService.License.Quantity)
                        throw new Exception(string.Format(Resources.Common_Invalid_LicenseCount, _licenseService.License.Quantity, accountInfo.MaxUsersCount));

                    var importData = this.CollectQBImportData();

                    // Stops here when no time entry is selected, before any tracking data is built
                    // or mappings are saved.
                    if (importData.Count() == 0)
                        throw new Exception(Resources.EPTreeViewStepViewModel_NoSelectedTimes);

                    var timeTrackings = _qbSession.ImportService.GetTimeTracking(importData);

                    // Jobs, customers and employees not yet in QuickBooks are added to the lists
                    // passed to the preview, which hold the session's existing ones.
                    var customersToGo = from t in timeTrackings where t.Job != null && t.Job.Customer.Status != QBObjectStatus.Exists select t.Job.Customer;
                    var employeesToGo = (from t in timeTrackings where t.Employee != null && t.Employee.Status != QBObjectStatus.Exists select t.Employee).ToList();
                    var jobsToGo = (from t in timeTrackings where t.Job != null && t.Job.Status != QBObjectStatus.Exists select t.Job).ToList();

                    // Persists the Add and Remove calls made while collecting the import data.
                    _qbSession.MappingService.Save();

                    _eventAggregator.Publish(new TimeEntryNavigationEvent.GoToPreview(
                        timeTrackings,
                        _qbSession.CustomerJobs.Union(customersToGo).ToList(),
                        _qbSession.Employees.Union(employeesToGo).ToList(),
                        _qbSession.Items,
                        QBJobs.Union(jobsToGo).ToList()));
                }
            }

            /// <summary>
            /// Walks customer, project and top-level task groups, recording each node's mapping
            /// (Add when it has a QB object, Remove when not) whether or not it is selected. It
            /// then collects the selected time entries beneath each task.
            /// </summary>
            private IEnumerable<ITimeEntry> CollectQBImportData()
            {
                var result = new List<ITimeEntry>();

                foreach (var group in TaskTreeRoots)
                {
                    CustomerData customerData = null;
                    // A group with an empty or null name, such as the appended placeholder, gets
                    // mapping data with only its Id; its projects then carry no customer.
                    if (!String.IsNullOrEmpty(group.Name))
                    {
                        customerData =
                            new CustomerData
                            {
                                Id = group.Id,
                                Name = group.Name,
                                Email = group.Email,
                                Phone = group.Phone,
                                AltPhone = group.AltPhone,
                                Fax = group.Fax,
                                Notes = group.Notes,
                                Country = group.Country,
                                City = group.City,
                                PostalCode = group.PostalCode,
                                State = group.State,
                                Address1 = group.Address1,
                                Address2 = group.Address2
                            };

                        if (group.QBObject != null)
                        {
                            _qbSession.MappingService.Add(customerData, group.QBObject.FullName);
                        }
                        else
                        {
                            _qbSession.MappingService.Remove(customerData);
                        }
                    }
                    else
                    {
                        var noCustomer = new CustomerData { Id = group.Id };
                        if (group.QBObject != null)
                        {
                            _qbSession.MappingService.Add(noCustomer, group.QBObject.FullName);
                        }
                        else
                        {
                            _qbSession.MappingService.Remove(noCustomer);
                        }                        
                    }

                    // The explicit cast holds because customer groups are only ever given project
                    // children.
                    foreach (ProjectGroup projectGroup in group.Childs)
                    {
                        var projectData =
                            new ProjectData
                                {
                                    Id = projectGroup.Id,
                                    Name = projectGroup.Name,
                                    Description = projectGroup.Description,
                                    Customer = customerData
                                };

                        if (projectGroup.QBObject != null)
                        {
                            _qbSession.MappingService.Add(projectData, projectGroup.QBObject.FullName);
                        }
                        else
                        {
                            _qbSession.MappingService.Remove(projectData);
                        }

                        foreach (TaskGroup taskGroup in projectGroup.Childs.OfType<TaskGroup>())
                        {
                            var taskData =
                                new TaskData
                                    {
                                        Id = taskGroup.Id,
                                        Name = taskGroup.Name,
                                        Description = taskGroup.Description,
                                        StartDate = taskGroup.StartDate,
                                        EndDate = taskGroup.EndDate,
                                        Project = projectData
                                    };

                            if (taskGroup.QBObject != null)
                            {
                                _qbSession.MappingService.Add(taskData, taskGroup.QBObject.FullName);
                            }
                            else
                            {
                                _qbSession.MappingService.Remove(taskData);
                            }

                            // Children are nested task rows or time-entry rows;
                            // GetChildsTimeEntries handles both.
                            foreach (var childrenGroup in taskGroup.Childs)
                            {
                                result.AddRange(GetChildsTimeEntries(taskData, childrenGroup));
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns the selected time entry for a time-entry row, recurses for a task row after
            /// recording its mapping, and returns an empty list otherwise. Task recursion is lazy,
            /// so nested mapping calls run when the caller enumerates the result.
            /// </summary>
            private IEnumerable<ITimeEntry> GetChildsTimeEntries(TaskData parentTask, GroupRow groupRow)
            {
                if (groupRow is TimeEntryGroup)
                {
                    var timeEntry = (TimeEntryGroup) groupRow;
                    // A null selection counts as not selected.
                    if (timeEntry.Selected ?? false)
                    {
                        var timeEntryData = new TimeEntryData
                                                {
                                                    Duration = TimeSpan.FromHours((double) timeEntry.Duration), 
                                                    Billable = timeEntry.Billable,
                                                    User = new UserData
                                                               {
                                                                   Id = timeEntry.UserId, 
                                                                   Name = timeEntry.UserName,
                                                                   Email = timeEntry.UserEmail,
                                                               },
                                                    Description = timeEntry.Description,
                                                    EntryDate = timeEntry.EntryDate,
                                                    Task = parentTask
                                                };
                        return new List<ITimeEntry> { timeEntryData };
                    }
                }
                else if (groupRow is TaskGroup)
                {
                    var task = (TaskGroup) groupRow;

                    // Nested tasks inherit the project of their parent task and link to it as
                    // Parent.
                    var newTask = new TaskData
                                      {
                                          Id = task.Id,
                                          Name = task.Name,
                                          Description = task.Description,
                                          Project = parentTask.Project,
                                          Parent = parentTask
                                      };

                    if (task.QBObject != null)
                    {
                        _qbSession.MappingService.Add(newTask, task.QBObject.FullName);
                    }
                    else
                    {
                        _qbSession.MappingService.Remove(newTask);
                    }

                    return task.Childs.SelectMany(t => GetChildsTimeEntries(newTask, t));
                }
                return new List<ITimeEntry>();
            }

        #endregion

        #region Child Types

            /// <summary>
            /// Tree node shared by all four row kinds: selection starts true, children start as an
            /// empty list, and each row holds an explicit and an automatic QB object.
            /// </summary>
            public class GroupRow : ReactiveObject
            {
                private bool? _selected;
                private int _id;
                private string _name;
                private IEnumerable<GroupRow> _childs;
                private IQBObject _qbObject;
                private IQBObject _autoMappedQBObject;

                public GroupRow()
                {
                    Selected = true;
                    Childs = new List<GroupRow>();
                }

                public virtual int Id
                {
                    get { return _id; }
                    set
                    {
                        if (_id == value)
                            return;

                        _id = value;
                        raisePropertyChanged("Id");
                    }
                }

                public virtual string Name
                {
                    get { return _name; }
                    set
                    {
                        if (String.Equals(_name, value, StringComparison.Ordinal))
                            return;

                        _name = value;
                        raisePropertyChanged("Name");
                    }
                }

                public virtual decimal DurationSum
                {
                    // Sums children recursively; only time-entry rows add real values, so a task
                    // with entries of 1.5 and 0.5 hours totals 2.0, and a subtree without entries
                    // totals 0.
                    get { return Childs.Sum(row => row.DurationSum); }
                }

                public virtual IEnumerable<GroupRow> Childs
                {
                    get { return _childs; }
                    set
                    {
                        if (_childs == value)
                            return;

                        _childs = value;
                        // Replacing the children changes every derived value, so those
                        // notifications are raised with Childs.
                        raisePropertyChanged("DurationSum");
                        raisePropertyChanged("AllChilds");
                        raisePropertyChanged("AllChildsWithSelf");
                        raisePropertyChanged("Childs");
                    }
                }

                /// <summary>
                /// Builds a fresh list each call: all descendants depth-first, each subtree's rows
                /// before its own root, with this row added last.
                /// </summary>
                public virtual List<GroupRow> AllChildsWithSelf
                {
                    get
                    {
                        var result = AllChilds;
                        result.Add(this);
                        return result;
                    }
                }

                public virtual List<GroupRow> AllChilds
                {
                    get
                    {
                        var result = new List<GroupRow>();
                        result.AddRange(Childs.SelectMany(c => c.AllChildsWithSelf));
                        return result;
                    }
                }

                public virtual bool? Selected
                {
                    get { return _selected; }
                    set
                    {
                        if (_selected == value)
                            return;

                        _selected = value;
                        raisePropertyChanged("Selected");
                    }
                }

                public virtual IQBObject QBObject
                {
                    get { return _qbObject; }
                    set
                    {
                        if (_qbObject == value)
                            return;

                        _qbObject = value;
                        raisePropertyChanged("QBObjectDefaultValue");
                        raisePropertyChanged("QBObject");
                    }
                }

                /// <summary>
                /// With no explicit object this returns the auto one; with an explicit object equal
                /// to the auto one it returns null; otherwise it returns the auto one.
                /// </summary>
                public virtual IQBObject QBObjectDefaultValue
                {
                    get
                    {
                        if (QBObject != null && QBObject == AutoMappedQBObject)
                            return null;

                        return AutoMappedQBObject;
                    }
                }

                public virtual IQBObject AutoMappedQBObject
                {
                    get { return _autoMappedQBObject; }
                    set
                    {
                        if (_autoMappedQBObject == value)
                            return;

                        _autoMappedQBObject = value;
                        raisePropertyChanged("QBObjectDefaultValue");
                        raisePropertyChanged("AutoMappedQBObject");
                    }
                }
            }

            /// <summary>
            /// Root row holding a customer's contact details, which CollectQBImportData copies into
            /// the customer data.
            /// </summary>
            public class CustomerGroup : GroupRow
            {
                private string _email;
                private string _phone;
                private string _altPhone;
                private string _fax;
                private string _notes;
                private string _country;
                private string _state;
                private string _city;
                private string _postalCode;
                private string _address1;
                private string _address2;

                public virtual string Email
                {
                    get { return _email; }
                    set
                    {
                        if (String.Equals(_email, value, StringComparison.Ordinal))
                            return;

                        _email = value;
                        raisePropertyChanged("Email");
                    }
                }

                public virtual string Phone
                {
                    get { return _phone; }
                    set
                    {
                        if (String.Equals(_phone, value, StringComparison.Ordinal))
                            return;

                        _phone = value;
                        raisePropertyChanged("Phone");
                    }
                }

                public virtual string AltPhone
                {
                    get { return _altPhone; }
                    set
                    {
                        if (String.Equals(_altPhone, value, StringComparison.Ordinal))
                            return;

                        _altPhone = value;
                        raisePropertyChanged("AltPhone");
                    }
                }

                public virtual string Fax
                {
                    get { return _fax; }
                    set
                    {
                        if (String.Equals(_fax, value, StringComparison.Ordinal))
                            return;

                        _fax = value;
                        raisePropertyChanged("Fax");
                    }
                }

                public virtual string Notes
                {
                    get { return _notes; }
                    set
                    {
                        if (String.Equals(_notes, value, StringComparison.Ordinal))
                            return;

                        _notes = value;
                        raisePropertyChanged("Notes");
                    }
                }

                public virtual string Country
                {
                    get { return _country; }
                    set
                    {
                        if (String.Equals(_country, value, StringComparison.Ordinal))
                            return;

                        _country = value;
                        raisePropertyChanged("Country");
                    }
                }

                public virtual string State
                {
                    get { return _state; }
                    set
                    {
                        if (String.Equals(_state, value, StringComparison.Ordinal))
                            return;

                        _state = value;
                        raisePropertyChanged("State");
                    }
                }

                public virtual string City
                {
                    get { return _city; }
                    set
                    {
                        if (String.Equals(_city, value, StringComparison.Ordinal))
                            return;

                        _city = value;
                        raisePropertyChanged("City");
                    }
                }

                public virtual string PostalCode
                {
                    get { return _postalCode; }
                    set
                    {
                        if (String.Equals(_postalCode, value, StringComparison.Ordinal))
                            return;

                        _postalCode = value;
                        raisePropertyChanged("PostalCode");
                    }
                }

                public virtual string Address1
                {
                    get { return _address1; }
                    set
                    {
                        if (String.Equals(_address1, value, StringComparison.Ordinal))
                            return;

                        _address1 = value;
                        raisePropertyChanged("Address1");
                    }
                }

                public virtual string Address2
                {
                    get { return _address2; }
                    set
                    {
                        if (String.Equals(_address2, value, StringComparison.Ordinal))
                            return;

                        _address2 = value;
                        raisePropertyChanged("Address2");
                    }
                }
            }

            /// <summary>
            /// Project row; its children are the project's root tasks.
            /// </summary>
            public class ProjectGroup : GroupRow
            {
                private string _description;

                public virtual string Description
                {
                    get { return _description; }
                    set
                    {
                        if (String.Equals(_description, value, StringComparison.Ordinal))
                            return;

                        _description = value;
                        raisePropertyChanged("Description");
                    }
                }
            }

            /// <summary>
            /// Task row; children are sub-tasks first, then the task's own time entries.
            /// </summary>
            public class TaskGroup : GroupRow
            {
                private string _description;
                private DateTime? _startDate;
                private DateTime? _endDate;

                public virtual string Description
                {
                    get { return _description; }
                    set
                    {
                        if (String.Equals(_description, value, StringComparison.Ordinal))
                            return;

                        _description = value;
                        raisePropertyChanged("Description");
                    }
                }

                public virtual DateTime? StartDate
                {
                    get { return _startDate; }
                    set
                    {
                        if (_startDate == value)
                            return;

                        _startDate = value;
                        raisePropertyChanged("StartDate");
                    }
                }

                public virtual DateTime? EndDate
                {
                    get { return _endDate; }
                    set
                    {
                        if (_endDate == value)
                            return;

                        _endDate = value;
                        raisePropertyChanged("EndDate");
                    }
                }
            }

            /// <summary>
            /// Leaf row for one time log; Selected decides whether it is imported.
            /// </summary>
            public class TimeEntryGroup : GroupRow
            {
                private bool _billable;
                private decimal _duration;
                private DateTime _entryDate;
                private int _userId;
                private string _userName;
                private string _userEmail;
                private string _description;

                public virtual bool Billable
                {
                    get { return _billable; }
                    set
                    {
                        if (_billable == value)
                            return;

                        _billable = value;
                        raisePropertyChanged("Billable");
                    }
                }

                public virtual decimal Duration
                {
                    get { return _duration; }
                    set
                    {
                        if (_duration == value)
                            return;

                        _duration = value;
                        // DurationSum is raised with Duration because this leaf's sum is its
                        // duration.
                        raisePropertyChanged("DurationSum");
                        raisePropertyChanged("Duration");
                    }
                }

                public virtual DateTime EntryDate
                {
                    get { return _entryDate; }
                    set
                    {
                        if (_entryDate == value)
                            return;

                        _entryDate = value;
                        raisePropertyChanged("EntryDate");
                    }
                }

                public virtual int UserId
                {
                    get { return _userId; }
                    set
                    {
                        if (_userId == value)
                            return;

                        _userId = value;
                        raisePropertyChanged("UserId");
                    }
                }

                public virtual string UserName
                {
                    get { return _userName; }
                    set
                    {
                        if (String.Equals(_userName, value, StringComparison.Ordinal))
                            return;

                        _userName = value;
                        raisePropertyChanged("UserName");
                    }
                }

                public virtual string UserEmail
                {
                    get { return _userEmail; }
                    set
                    {
                        if (String.Equals(_userEmail, value, StringComparison.Ordinal))
                            return;

                        _userEmail = value;
                        raisePropertyChanged("UserEmail");
                    }
                }

                public virtual string Description
                {
                    get { return _description; }
                    set
                    {
                        if (String.Equals(_description, value, StringComparison.Ordinal))
                            return;

                        _description = value;
                        raisePropertyChanged("Description");
                    }
                }

                /// <summary>
                /// Leaf rows return their own duration instead of summing children, which ends the
                /// recursion of the base DurationSum.
                /// </summary>
                public override decimal DurationSum
                {
                    get { return Duration; }
                }
            }

        #endregion
    }
}
