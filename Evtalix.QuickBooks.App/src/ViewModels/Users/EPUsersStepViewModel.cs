/*
 * Drives the users step of the QuickBooks import: on activation it reads the account's users and
 * roles and the QuickBooks employees, builds one ticked row per user carrying any employee already
 * mapped to it, and on Next imports the ticked rows as employees. Loading and importing both run
 * as ReactiveAsyncCommand actions off the dispatcher under a BusyWatcher ticket, and Next can
 * execute only while the step is not busy. UsersData is the shared state; OnInitialize has to run
 * before OnActivate because it creates the load command, and both deactivation and Next clear the
 * rows. The three-state AllIsSelected and the per-row Checked flags keep each other in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Model;
using Evtalix.QuickBooks.App.Models;
using Evtalix.QuickBooks.App.Models.QBImport;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Mapping;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices.Contracts;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.Users
{
    [PropertyChanged.DoNotNotify]
    public partial class EPUsersStepViewModel : StepViewModelBase
    {
        /// <summary>
        /// Account connection for users, roles and account info; BindUsersData calls Connect on it
        /// before any read.
        /// </summary>
        private readonly EasyProjectsConnection _connection;
        private readonly IQBSession _qbSession;
        private readonly IMessageService _messageService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        /// <summary>
        /// Created in OnInitialize and executed on every activation, so OnActivate depends on
        /// OnInitialize having run first.
        /// </summary>
        private ReactiveAsyncCommand _loadCommand;
        private ReactiveCollection<User> users;

        /// <summary>
        /// The getter throws instead of returning null, so Users must be set by a load, or by the
        /// designer constructor, before anything reads it; the setter raises a change notification
        /// only when the reference changes.
        /// </summary>
        public virtual ReactiveCollection<User> Users
        {
            get
            {
                if (users == null)
                {
                    throw new InvalidOperationException("Return value of property 'Users' is null.");
                }

                return users;
            }
            protected set
            {
                if (Equals(users, value))
                {
                    return;
                }

                users = value;
                NotifyOfPropertyChange(nameof(Users));
            }
        }

        private ReactiveCollection<UserDataModel> usersData;

        /// <summary>
        /// Grid rows, one per account user; null before the first load and again after Unbind,
        /// which both OnDeactivate and the Next action call.
        /// </summary>
        public virtual ReactiveCollection<UserDataModel> UsersData
        {
            get { return usersData; }
            protected set
            {
                if (Equals(usersData, value))
                {
                    return;
                }

                usersData = value;
                NotifyOfPropertyChange(nameof(UsersData));
            }
        }

        private bool isUpdateExistsData;

        /// <summary>
        /// Passed to ImportService.GetEmployees together with the ticked users; the constructor
        /// starts it false.
        /// </summary>
        public virtual bool IsUpdateExistsData
        {
            get { return isUpdateExistsData; }
            set
            {
                if (isUpdateExistsData == value)
                {
                    return;
                }

                isUpdateExistsData = value;
                NotifyOfPropertyChange(nameof(IsUpdateExistsData));
            }
        }

        private IList<IQBEmployee> qbEmployees;

        /// <summary>
        /// QuickBooks employees read during a load; GetMappingEmployee searches this list, so it
        /// has to be set before any row is built.
        /// </summary>
        public virtual IList<IQBEmployee> QBEmployees
        {
            get { return qbEmployees; }
            protected set
            {
                if (Equals(qbEmployees, value))
                {
                    return;
                }

                qbEmployees = value;
                NotifyOfPropertyChange(nameof(QBEmployees));
            }
        }

        private bool? allIsSelected;

        /// <summary>
        /// Header tick: true or false is written to every row by SelectAll, while null means the
        /// rows differ and leaves them unchanged.
        /// </summary>
        public virtual bool? AllIsSelected
        {
            get { return allIsSelected; }
            set
            {
                if (allIsSelected == value)
                {
                    return;
                }

                allIsSelected = value;
                NotifyOfPropertyChange(() => AllIsSelected);
            }
        }

        /// <summary>
        /// Leaves every service field null; the designer subclass uses it and fills Users itself.
        /// </summary>
        public EPUsersStepViewModel()
        {
        }

        /// <summary>
        /// Every dependency is checked for null before any is stored; the stopwatch only times the
        /// constructor for the debug output. AllIsSelected starts true to match rows, which are
        /// created ticked.
        /// </summary>
        public EPUsersStepViewModel(EasyProjectsConnection connection, IQBSession qbSession, IMessageService messageService, IEventAggregator eventAggregator, ILicenseService licenseService)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            if (qbSession == null)
            {
                throw new ArgumentNullException(nameof(qbSession));
            }

            if (messageService == null)
            {
                throw new ArgumentNullException(nameof(messageService));
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            if (licenseService == null)
            {
                throw new ArgumentNullException(nameof(licenseService));
            }

            var sw = Stopwatch.StartNew();
            _connection = connection;
            _qbSession = qbSession;
            _messageService = messageService;
            _eventAggregator = eventAggregator;
            _licenseService = licenseService;
            AllIsSelected = true;
            IsUpdateExistsData = false;
            sw.Stop();
            Debug.WriteLine("EPUsersStepViewModel.ctor " + sw.ElapsedMilliseconds + "ms");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The canExecute stream is the inverse of BusyWatcher.IsBusy, so Next is disabled
            // during a load and during its own import.
            NextCommand = new ReactiveAsyncCommand(
                BusyWatcher.ObservableForProperty(p => p.IsBusy).Value().Select(v => !v));

            Notificator.RegisterCommand(NextCommand);

            NextCommand.RegisterAsyncAction(o =>
                                  {
                                      // The list (empty while it is not loaded) is copied before
                                      // Unbind clears UsersData, so the background work below still
                                      // sees the operator's ticks after the grid is emptied.
                                      var qbUsersDataResult = UsersData?.ToList() ?? new List<UserDataModel>();

                                      Unbind();

                                      // The command runs this off the dispatcher; any exception
                                      // thrown here goes to its ThrownExceptions, so to the step's
                                      // notifications, and the ticket is released by the using
                                      // block either way.
                                                       {
                                                           using (BusyWatcher.GetTicket())
                                                           {
                                                               // Blocks on the account info. With a non-trial
                                                               // license, an account allowing more users than the
                                                               // licensed quantity stops the import: MaxUsersCount
                                                               // 10 with Quantity 5 throws, while 5 with 5 goes on.
                                                               var accountInfo = _connection.Account.GetAccountInfo().Wait();
                                                               if (!_licenseService.License.IsTrial && (accountInfo.MaxUsersCount > _licenseService.License.Quantity))
                                                               {
                                                                   throw new Exception(string.Format(Resources.Common_Invalid_LicenseCount, _licenseService.License.Quantity, accountInfo.MaxUsersCount));
                                                               }

                                                               // At least one ticked row is required; without one
                                                               // the step stops with a message before any mapping
                                                               // is touched.
                                                               if (!qbUsersDataResult.Any(u => u.Checked))
                                                               {
                                                                   throw new Exception(Resources.EPUsersStepView_NoSelectedUsers);
                                                               }

                                                               // The Select is deferred, so the mapping Add and
                                                               // Remove calls below do not run at this line but
                                                               // whenever the sequence handed to GetEmployees is
                                                               // enumerated.
                                                               var users = qbUsersDataResult.Where(u => u.Checked).Select(
                                                                   u =>
                                                                   {
                                                                       var user = new UserData()
                                                                                      {
                                                                                          Id = u.UserId,
                                                                                          Name = u.UserName,
                                                                                          Email = u.UserEmail
                                                                                      };

                                                                       // A row with an employee records the
                                                                       // user-to-employee full-name mapping; a row without
                                                                       // one removes any earlier mapping for that user.
                                                                       if (u.Employee != null)
                                                                       {
                                                                           _qbSession.MappingService.Add(user, u.Employee.FullName);
                                                                       }
                                                                       else
                                                                       {
                                                                           _qbSession.MappingService.Remove(user);
                                                                       }

                                                                       return user;
                                                                   });

                                                               var employeesForImport = _qbSession.ImportService.GetEmployees(users, IsUpdateExistsData);

                                                               // Import comes before the mapping is saved and
                                                               // before GoToFinish is published, so if Import
                                                               // throws, neither the save nor the navigation
                                                               // happens.
                                                               _qbSession.ImportService.Import(employeesForImport);
                                                               _qbSession.MappingService.Save();

                                                               _eventAggregator.Publish(new UsersNavigationEvent.GoToFinish(employeesForImport.ToList<IQBObject>()));
                                                           }
                                                       }
                                  });

            // Loading is this command's action, so what it throws reaches the notifications too.
            _loadCommand = new ReactiveAsyncCommand();
            Notificator.RegisterCommand(_loadCommand);
            _loadCommand.RegisterAsyncAction(o => BindUsersData());

            // Header tick changes reach the rows on the dispatcher because the rows are bound to
            // the view; SelectAll ignores a null value.
            this.ObservableForProperty(vm => vm.AllIsSelected)
                .ObserveOnDispatcher()
                .Subscribe(b =>
                           {
                               SelectAll(b.Value);
                           });
        }

        /// <summary>
        /// Every activation reloads from the account and replaces both Users and UsersData.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            _loadCommand.Execute(null);
        }

        /// <summary>
        /// Clearing the rows here means the next activation starts from a fresh load with every row
        /// ticked again.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            Unbind();
        }

        /// <summary>
        /// Runs as the load command's action on a background thread; the busy ticket disables Next
        /// until all rows exist.
        /// </summary>
        private void BindUsersData()
        {
            var sw = Stopwatch.StartNew();
            using (BusyWatcher.GetTicket())
            {
                _connection.Connect();
                // The users are read once and whole, for Users and for UsersData, so a failed read
                // or role lookup ends the load here, and the rows are all there when the busy
                // ticket is released.
                var allUsers = _connection.Users.All().ToList().Wait();
                Users = allUsers.ToObservable().CreateCollection();

                var roles = _connection.Users.GetRoles().ToList().Wait();
                // The employees are read before UsersData is built, because GetMappingEmployee
                // searches QBEmployees for each row as it is created.
                QBEmployees = _qbSession.EmployeeService.GetAll();
                UsersData = allUsers.ToObservable()
                    .Select(user => new UserDataModel
                                    {
                                        UserId = user.Id,
                                        UserEmail = user.EMail,
                                        UserName = user.Name,
                                        RoleId = user.RoleId,
                                        Checked = true,
                                        Employee = GetMappingEmployee(user.Id)
                                    })
                    .Do(user =>
                        {
                            // Every Checked change on a row recomputes the header tick, so ticking
                            // rows one by one ends at true, false or null.
                            user.ObservableForProperty(c => c.Checked)
                                .Subscribe(
                                   b =>
                                   {
                                       UpdateSelectedAll();
                                   });

                            // Single requires exactly one role with the user's RoleId, so a user
                            // whose role is missing or appears twice makes the whole load throw.
                            user.RoleName = roles.Single(r => r.RoleId == user.RoleId).Name;
                        })
                    .CreateCollection();
            }
            sw.Stop();
            Debug.WriteLine("EPUsersStepViewModel.BindUsersData " + sw.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// Returns the employee whose FullName equals the name stored for this user, or null when
        /// the user has no mapping or no employee matches; two employees with that same FullName
        /// make SingleOrDefault throw.
        /// </summary>
        private IQBEmployee GetMappingEmployee(int userId)
        {
            var mappedValue = _qbSession.MappingService.GetMappingItemValue(MappingItemObjectType.Users, userId);
            return QBEmployees.SingleOrDefault(c => mappedValue != null && c.FullName == mappedValue);
        }

        /// <summary>
        /// Reduces the rows' Checked values to their distinct set: when they differ, the header
        /// becomes null; when all agree, it takes that value. For example, rows true,true give
        /// true, and true,false give null.
        /// </summary>
        private void UpdateSelectedAll()
        {
            var unique = UsersData.Select(g => g.Checked).Distinct().ToList();
            if (unique.Count == 3
                || unique.Count == 2)
            {
                AllIsSelected = null;
            }
            else
            {
                if ((AllIsSelected != unique[0])
                    || AllIsSelected == null)
                {
                    AllIsSelected = unique[0];
                }
            }
        }

        /// <summary>
        /// True or false is written to every row over a copied list; each write re-runs
        /// UpdateSelectedAll, which can pass through null before settling at the chosen value once
        /// every row matches.
        /// </summary>
        private void SelectAll(bool? isSelected)
        {
            if (isSelected != null)
            {
                UsersData.ToList().ForEach(c => c.Checked = isSelected.Value);
            }
        }

        /// <summary>
        /// Only UsersData is cleared; Users and QBEmployees keep their last values until the next
        /// load.
        /// </summary>
        private void Unbind()
        {
            UsersData = null;
        }
    }
}
