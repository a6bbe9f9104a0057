/*
 * Drives a wizard step that lists the customers read over an EasyProjectsConnection, lets the user
 * tick the ones to import, and pairs each row with a QuickBooks customer taken from the saved
 * mapping. Each activation runs a background load that fills Customers, QBCustomers and the
 * CustomersData rows, and deactivation clears the rows again. AllIsSelected and the rows' Checked
 * flags keep each other in step, with null standing for a mixed selection. The Next command checks
 * the license and the selection, writes the row pairings into the mapping service, imports the
 * selected customers, saves the mapping and publishes the results for the finish step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Threading;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Common;
using Evtalix.Model;
using Evtalix.QuickBooks.App.Helpers;
using Evtalix.QuickBooks.App.Models;
using Evtalix.QuickBooks.App.Models.QBImport;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices.Contracts;
using Evtalix.Services;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using NullGuard;
using ReactiveUI;
using ReactiveUI.Xaml;
using Evtalix.QuickBooks.Services.Mapping;

namespace Evtalix.QuickBooks.App.ViewModels.Customers
{
    /// <summary>
    /// The parameterless constructor leaves every service null; the design-time subclass at the end
    /// of this file uses it and only fills Customers.
    /// </summary>
    public class EPCustomersStepViewModel : StepViewModelBase
    {
        private readonly EasyProjectsConnection _connection;
        private readonly IQBSession _qbSession;
        private readonly IMessageService _messageService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILicenseService _licenseService;
        /// <summary>
        /// Runs BindCustomersData in the background; it is created in OnInitialize and executed on
        /// each OnActivate, so initialization has to come before activation.
        /// </summary>
        private ReactiveAsyncCommand _loadCommand;
        private ReactiveCollection<Customer> customers;

        public virtual ReactiveCollection<Customer> Customers
        {
            get
            {
                return this.customers;
            }
            protected set
            {
                if (this.customers == value)
                {
                    return;
                }
                this.customers = value;
                NotifyOfPropertyChange("Customers");
            }
        }

        /// <summary>
        /// One row per customer from the last load, all checked at first; null before the first
        /// load and after Unbind, which both Next and deactivation call.
        /// </summary>
        private ReactiveCollection<CustomerDataModel> customersData;

        [AllowNull]
        public virtual ReactiveCollection<CustomerDataModel> CustomersData
        {
            get
            {
                return this.customersData;
            }
            protected set
            {
                if (this.customersData == value)
                {
                    return;
                }
                this.customersData = value;
                NotifyOfPropertyChange("CustomersData");
            }
        }

        /// <summary>
        /// QuickBooks customers sorted by Name; this must be set before the rows are built, because
        /// GetMappingCustomer searches it for each row.
        /// </summary>
        private IList<IQBCustomer> qbCustomers;

        [AllowNull]
        public virtual IList<IQBCustomer> QBCustomers
        {
            get
            {
                return this.qbCustomers;
            }
            protected set
            {
                if (this.qbCustomers == value)
                {
                    return;
                }
                this.qbCustomers = value;
                NotifyOfPropertyChange("QBCustomers");
            }
        }

        /// <summary>
        /// Passed unchanged to ImportService.GetCustomers together with the selection; the
        /// constructor sets it to false.
        /// </summary>
        private bool isUpdateExistsData;

        public virtual bool IsUpdateExistsData
        {
            get
            {
                return this.isUpdateExistsData;
            }
            set
            {
                if (this.isUpdateExistsData == value)
                {
                    return;
                }
                this.isUpdateExistsData = value;
                NotifyOfPropertyChange("IsUpdateExistsData");
            }
        }

        /// <summary>
        /// Tri-state header check: true or false when every row agrees, and null when the rows
        /// differ. Setting true or false pushes that value to every row through the subscription in
        /// OnInitialize, while null changes no row.
        /// </summary>
        private bool? allIsSelected;

        [AllowNull]
        public virtual bool? AllIsSelected
        {
            get
            {
                return this.allIsSelected;
            }
            set
            {
                if (this.allIsSelected == value)
                {
                    return;
                }
                this.allIsSelected = value;
                NotifyOfPropertyChange("AllIsSelected");
            }
        }

        public EPCustomersStepViewModel()
        {
        }

        public EPCustomersStepViewModel(EasyProjectsConnection connection, IQBSession qbSession, IMessageService messageService, IEventAggregator eventAggregator, ILicenseService licenseService)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            if (qbSession == null)
            {
                throw new ArgumentNullException("qbSession");
            }
            if (messageService == null)
            {
                throw new ArgumentNullException("messageService");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (licenseService == null)
            {
                throw new ArgumentNullException("licenseService");
            }
            var sw = System.Diagnostics.Stopwatch.StartNew();
            this._connection = connection;
            this._qbSession = qbSession;
            this._messageService = messageService;
            this._eventAggregator = eventAggregator;
            this._licenseService = licenseService;
            // Starts as true to match the rows, which BindCustomersData creates already checked.
            this.AllIsSelected = true;
            this.IsUpdateExistsData = false;
            sw.Stop();
            System.Diagnostics.Debug.WriteLine("EPCustomersStepViewModel.ctor " + sw.ElapsedMilliseconds + "ms");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Next is enabled only while BusyWatcher is not busy, so it stays disabled while
            // BindCustomersData holds its busy ticket and while an import is running.
            NextCommand = new ReactiveAsyncCommand(
              this.BusyWatcher.ObservableForProperty(p => p.IsBusy).Value().Select(v => !v));

            this.Notificator.RegisterCommand(NextCommand);

            NextCommand.RegisterAsyncAction(o =>
            {
                // Snapshot the rows (none while they are not loaded) before Unbind clears
                // CustomersData, because the background import reads this copy.
                var qbCustomersDataResult = CustomersData?.ToList() ?? new List<CustomerDataModel>();
                this.Unbind();

                // Runs off the dispatcher; what it throws reaches the notifications via ThrownExceptions.
                {
                    using (this.BusyWatcher.GetTicket())
                    {
                        // Wait blocks this background thread until the account info arrives; if
                        // the request fails, the action ends before anything is mapped or
                        // imported.
                        var accountInfo = this._connection.Account.GetAccountInfo().Wait();

                        // Trial licenses skip the seat check. Example: a paid license with
                        // Quantity 10 throws when MaxUsersCount is 12 and passes when it is 10.
                        // This check runs before the selection check, so a seat shortfall is
                        // reported even when no row is ticked.
                        if (!this._licenseService.License.IsTrial && accountInfo.MaxUsersCount > this._licenseService.License.Quantity)
                        {
                            throw new Exception(string.Format(Resources.Common_Invalid_LicenseCount, this._licenseService.License.Quantity, accountInfo.MaxUsersCount));
                        }
                        if (!qbCustomersDataResult.Any(u => u.Checked))
                        {
                            throw new Exception(Resources.EPCustomersStepView_NoSelectedCustomers);
                        }
                        // Select is deferred, so the mapping Add and Remove calls below do not run
                        // at this line. They run only when the sequence is enumerated, which can
                        // first happen inside GetCustomers, and again on every further
                        // enumeration.
                        var selectedCustomers = qbCustomersDataResult.Where(c => c.Checked).Select(c =>
                        {
                            var customerData = new CustomerData()
                            {
                                Id = c.CustomerId,
                                Name = c.CustomerName,
                                Phone = c.Phone,
                                AltPhone = c.AltPhone,
                                Fax = c.Fax,
                                Notes = c.Notes,
                                Address1 = c.Address1,
                                Address2 = c.Address2,
                                Country = c.Country,
                                State = c.State,
                                City = c.City,
                                PostalCode = c.PostalCode,
                            };
                            // A row paired with a QuickBooks customer records the pairing by
                            // FullName, and a row without one has any earlier pairing removed, so
                            // the mapping follows the choices made in this step.
                            if (c.Customer != null)
                            {
                                this._qbSession.MappingService.Add(customerData, c.Customer.FullName);
                            }
                            else
                            {
                                this._qbSession.MappingService.Remove(customerData);
                            }
                            return customerData;
                        });
                        var qbCustomers = _qbSession.ImportService.GetCustomers(selectedCustomers, this.IsUpdateExistsData);

                        _qbSession.ImportService.Import(qbCustomers);

                        // Runs only after Import returns, so an exception from Import skips this
                        // Save.
                        this._qbSession.MappingService.Save();

                        // The finish step receives the imported customers as IQBObject; ToList
                        // copies them into a new list.
                        this._eventAggregator.Publish(new CustomersNavigationEvent.GoToFinish(qbCustomers.ToList<IQBObject>()));
                    }
                }
            });

            // Loading is this command's action, so what it throws reaches the notifications too.
            _loadCommand = new ReactiveAsyncCommand();
            this.Notificator.RegisterCommand(_loadCommand);
            _loadCommand.RegisterAsyncAction(o => this.BindCustomersData());

            // ObserveOnDispatcher queues the row updates onto the UI thread. While SelectAll works
            // through the rows, each row change calls UpdateSelectedAll, and the values it sets
            // along the way are replayed later: a null changes nothing, and the final value
            // matches the rows.
            this.ObservableForProperty(vm => vm.AllIsSelected).ObserveOnDispatcher().Subscribe(b =>
            {
                this.SelectAll(b.Value);
            });
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Reloads on every activation, because deactivation clears the rows; the load runs in
            // the background and its errors go to the notifications.
            _loadCommand.Execute(null);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Drops the rows so that the next activation starts from a fresh load.
            this.Unbind();
        }

        private void BindCustomersData()
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            using (this.BusyWatcher.GetTicket())
            {
                // Connects before the reads below, which all go through this connection.
                this._connection.Connect();

                // The customers are read once and whole, for Customers and for the rows, so a failed
                // read ends the load here, and the rows are all there when the busy ticket is
                // released.
                var epCustomers = this._connection.Users.GetCustomers().ToList().Wait();
                this.Customers = epCustomers.ToObservable().CreateCollection();

                // Assigned before CustomersData because GetMappingCustomer, which is called while
                // each row is built, searches this list.
                this.QBCustomers = this._qbSession.CustomerJobsService.GetCustomers().OrderBy(x => x.Name).ToList();

                // Each row starts checked and is pre-paired from the saved mapping. Its Checked
                // change is subscribed in Do, before the collection is built, so toggling any row
                // recomputes AllIsSelected.
                this.CustomersData = epCustomers.ToObservable().Select(customer => new CustomerDataModel
                {
                    CustomerId = customer.Id,
                    CustomerName = customer.Name,
                    Country = customer.Country,
                    City = customer.City,
                    State = customer.State,
                    Phone = customer.Phone1,
                    AltPhone = customer.Phone2,
                    Fax = customer.Fax,
                    PostalCode = customer.PostalCode,
                    Address1 = customer.Address1,
                    Address2 = customer.Address2,
                    Notes = customer.Description,
                    Customer = this.GetMappingCustomer(customer.Id),
                    Checked = true
                }).Do(model =>
                {
                    model.ObservableForProperty(c => c.Checked).Subscribe(_ => this.UpdateSelectedAll());
                }).CreateCollection();
            }

            sw.Stop();
            System.Diagnostics.Debug.WriteLine("EPCustomersStepViewModel.BindCustomersData " + sw.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// Looks up the QuickBooks FullName saved for this customer id and returns the QuickBooks
        /// customer with that FullName. With no saved value the result is null, and SingleOrDefault
        /// throws if two QuickBooks customers share the FullName.
        /// </summary>
        private IQBCustomer GetMappingCustomer(int customerId)
        {
            var mappedValue = _qbSession.MappingService.GetMappingItemValue(MappingItemObjectType.Customers, customerId);
            return QBCustomers.SingleOrDefault(c => mappedValue != null && c.FullName == mappedValue);
        }

        /// <summary>
        /// Reduces the rows' Checked flags to their distinct values. Rows true, false, true give
        /// two distinct values, which means a mixed selection and sets null. Rows that are all true
        /// give one value, and AllIsSelected becomes true.
        /// </summary>
        private void UpdateSelectedAll()
        {
            var checkedList =
                this.CustomersData.Select(g => g.Checked).Distinct().ToList();
            if (checkedList.Count == 3 || checkedList.Count == 2)
            {
                this.AllIsSelected = null;
                return;
            }
            if (this.AllIsSelected != checkedList[0])
            {
                this.AllIsSelected = checkedList[0];
            }
        }

        /// <summary>
        /// Null, the mixed state, leaves every row as it is.
        /// </summary>
        private void SelectAll(bool? isSelected)
        {
            if (isSelected.HasValue)
            {
                CustomersData.ToList().ForEach(c => c.Checked = isSelected.Value);
            }
        }

        private void Unbind()
        {
            this.CustomersData = null;
        }
    }

    /// <summary>
    /// Design-time data: two sample entries in Customers and no services, so no command or load can
    /// run.
    /// </summary>
    public class EPCustomersStepDesignerViewModel : EPCustomersStepViewModel
    {
        public EPCustomersStepDesignerViewModel()
        {
            this.Customers = new ReactiveCollection<Customer>
            {
                new Customer 
                {
                    Name = "Alice",
                    CustomerId = 1,
                },
                new Customer
                {
                    Name = "Bob",
                        CustomerId = 2,
                },
            };
        }
    }
}
