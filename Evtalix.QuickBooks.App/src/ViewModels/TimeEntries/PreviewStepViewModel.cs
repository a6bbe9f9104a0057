/*
 * Runs the preview step of a time-entry import. It holds the time-tracking rows and lookup lists
 * as notifying properties and stamps the chosen item/service onto every row. An async command
 * sends a copy of the rows to the QuickBooks session's import service, then publishes a GoToFinish
 * event listing the distinct employees, customers and jobs along with the rows. Unbind clears the
 * shared lists both when the step deactivates and at the start of an import, so the import must
 * copy the rows before calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.QuickBooks.App.Models;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Extensions;
using Evtalix.QuickBooks.Services.Model;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.TimeEntries
{
    /// <summary>
    /// This turns off automatic property-change weaving, so the hand-written setters below with
    /// NotifyOfPropertyChange are the only source of notifications.
    /// </summary>
    [PropertyChanged.DoNotNotify]
    public class PreviewStepViewModel : StepViewModelBase
    {
        private readonly IQBSession _qbSession;
        private readonly IMessageService _messageService;
        private readonly IEventAggregator _eventAggregator;
        private ReactiveAsyncCommand _importCommand;
        private IList<IQBTimeTracking> _qBTimeTrackings;
        private IList<IQBItem> _qBItemsServices;
        private IList<IQBEmployee> _qBEmployees;
        private IList<IQBCustomer> _qBCustomers;
        private IList<IQBJob> _qBJobs;
        private IQBItem _selectedItemService;
        private bool _isUpdateExistsData;

        public virtual ReactiveAsyncCommand ImportCommand
        {
            get { return _importCommand; }
            set
            {
                if (_importCommand == value) return;
                _importCommand = value;
                NotifyOfPropertyChange(() => ImportCommand);
            }
        }

        public virtual IList<IQBTimeTracking> QBTimeTrackings
        {
            get { return _qBTimeTrackings; }
            set
            {
                if (_qBTimeTrackings == value) return;
                _qBTimeTrackings = value;
                NotifyOfPropertyChange(() => QBTimeTrackings);
            }
        }

        public virtual IList<IQBItem> QBItemsServices
        {
            get { return _qBItemsServices; }
            set
            {
                if (_qBItemsServices == value) return;
                _qBItemsServices = value;
                NotifyOfPropertyChange(() => QBItemsServices);
            }
        }

        public virtual IList<IQBEmployee> QBEmployees
        {
            get { return _qBEmployees; }
            set
            {
                if (_qBEmployees == value) return;
                _qBEmployees = value;
                NotifyOfPropertyChange(() => QBEmployees);
            }
        }

        public virtual IList<IQBCustomer> QBCustomers
        {
            get { return _qBCustomers; }
            set
            {
                if (_qBCustomers == value) return;
                _qBCustomers = value;
                NotifyOfPropertyChange(() => QBCustomers);
            }
        }

        public virtual IList<IQBJob> QBJobs
        {
            get { return _qBJobs; }
            set
            {
                if (_qBJobs == value) return;
                _qBJobs = value;
                NotifyOfPropertyChange(() => QBJobs);
            }
        }

        public virtual IQBItem SelectedItemService
        {
            get { return _selectedItemService; }
            set
            {
                if (_selectedItemService == value) return;
                _selectedItemService = value;
                NotifyOfPropertyChange(() => SelectedItemService);
            }
        }

        public virtual bool IsUpdateExistsData
        {
            get { return _isUpdateExistsData; }
            set
            {
                if (_isUpdateExistsData == value) return;
                _isUpdateExistsData = value;
                NotifyOfPropertyChange(() => IsUpdateExistsData);
            }
        }

        /// <summary>
        /// This constructor leaves the services and both commands unset. Only the three-argument
        /// constructor wires item selection and import.
        /// </summary>
        public PreviewStepViewModel()
        {
            
        }

        public PreviewStepViewModel(IQBSession qbSession, IMessageService messageService, IEventAggregator eventAggregator)
        {
            if (qbSession == null)
                throw new ArgumentNullException("qbSession");
            if (messageService == null)
                throw new ArgumentNullException("messageService");
            if (eventAggregator == null)
                throw new ArgumentNullException("eventAggregator");

            _qbSession = qbSession;
            _messageService = messageService;
            _eventAggregator = eventAggregator;

            // Updating existing data is on by default.
            IsUpdateExistsData = true;

            // Each change of SelectedItemService, handled on the dispatcher, writes the new value
            // into every row's ItemService. ToList().Wait() runs synchronously over the current
            // rows and yields a new list instance, so the setter sees a different reference and
            // raises a change notification for the rows.
            this
                .ObservableForProperty(vm => vm.SelectedItemService)
                .ObserveOnDispatcher()
                .Subscribe(o =>
                {
                    // Unbind nulls the rows before the selection, so clearing the selection
                    // returns here instead of stamping null onto rows.
                    if (QBTimeTrackings == null) return;
                    QBTimeTrackings = QBTimeTrackings.ToObservable()
                        .Do(t => t.ItemService = o.GetValue())
                        .ToList()
                        .Wait();
                });

            // The command can execute only while BusyWatcher.IsBusy is false; the bool stream is
            // negated to become the can-execute signal.
            ImportCommand = new ReactiveAsyncCommand(this.ObservableForProperty(p => p.BusyWatcher.IsBusy).Value().Select(v => !v));
            Notificator.RegisterCommand(ImportCommand);
            ImportCommand.RegisterAsyncAction(o =>
            {
                // The rows are copied first because Unbind nulls QBTimeTrackings. The row objects
                // themselves are still shared with the copy.
                List<IQBTimeTracking> qbTimeTrackingsResult = QBTimeTrackings.ToList();

                Unbind();
                // The import and the summary build run off the UI thread, and their errors reach
                // the step's notifications. The busy ticket is released only after the GoToFinish
                // event is published.
                using (BusyWatcher.GetTicket())
                {
                    _qbSession.ImportService.Import(qbTimeTrackingsResult);
                    _eventAggregator.Publish(new TimeEntryNavigationEvent.GoToFinish(GetObjectsResult(qbTimeTrackingsResult).ToList()));
                }
            });

            NextCommand = new ReactiveAsyncCommand();
            Notificator.RegisterCommand(NextCommand);
        }

        /// <summary>
        /// Builds an ordered list for the finish step. For each row it adds the employee, the job's
        /// customer, the job chain from master down to child, and then the row. Contains compares
        /// by the objects' equality, so shared entities appear once but every row is added. For
        /// example, two rows with the same employee and a Master→Child job give [Emp, Cust, Master,
        /// Child, Row1, Row2].
        /// </summary>
        private IEnumerable<IQBObject> GetObjectsResult(IList<IQBTimeTracking> qbTimeTrackingsResult)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            var result = new List<IQBObject>();
            foreach (var qbTimeTracking in qbTimeTrackingsResult)
            {
                if (!result.Contains(qbTimeTracking.Employee))
                    result.Add(qbTimeTracking.Employee);

                if (!result.Contains(qbTimeTracking.Job.Customer))
                    result.Add(qbTimeTracking.Job.Customer);

                // The chain starts at GetMasterJob and follows ChildJob until it reaches null.
                for (IQBJob job = qbTimeTracking.Job.GetMasterJob(); job != null; job = job.ChildJob)
                {
                    if (!result.Contains(job)) 
                        result.Add(job);
                }

                result.Add(qbTimeTracking);
            }
            
            stopwatch.Stop();
            // Contains scans the whole list, so cost grows roughly with the square of the entity
            // count; the timing goes only to debug output.
            Debug.WriteLine("PreviewStepViewModel.GetObjectsResult " + stopwatch.ElapsedMilliseconds + "ms");

            return result;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Clearing here drops the lists and selection when the step is left.
            Unbind();
        }

        private void Unbind()
        {
            // QBTimeTrackings must be cleared before SelectedItemService so that the selection
            // subscription finds no rows to update.
            QBTimeTrackings = null;
            QBEmployees = null;
            QBJobs = null;
            QBCustomers = null;
            SelectedItemService = null;
        }
    }
}
