/*
 * Turns local users, customers, tasks and time entries into QuickBooks-side objects, then writes
 * them through the session's services. The Get methods look up each source object's mapped name,
 * fetch the matching QB object from the session, record a mapping when none existed, and copy
 * fields depending on the object's Status and an isUpdate flag. GetTimeTracking combines
 * GetCustomers, GetEmployees and GetFullName to build time records around their job. The Import
 * overloads act on the Status values set by the Get methods, so the Get methods must run first;
 * each Import ends with Session.ReloadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.QuickBooks.Services.Extensions;
using Evtalix.QuickBooks.Services.Mapping;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices.Contracts;
using Evtalix.QuickBooks.Services.Properties;
using NullGuard;
using NLog;

// ReSharper disable once CheckNamespace
namespace Evtalix.QuickBooks.Services.QBServices
{
    /// <summary>
    /// Holds no state of its own beyond the mapping service, so names recorded there by one call
    /// are seen by later calls on the same instance.
    /// </summary>
    public class ImportService : QBService, IImportService
	{
		/// <summary>
		/// Used only for Debug traces at the start of each Import overload and when a billable
		/// entry is canceled.
		/// </summary>
		private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.Services.QBServices.ImportService");
        /// <summary>
        /// Read and written by the Get methods: a lookup gives the QB name for a source object, and
        /// Add records the name chosen for one that had none.
        /// </summary>
        private readonly IMappingService _qbMappingService;

        /// <summary>
        /// A null argument throws ArgumentNullException; the session is passed on to the base
        /// QBService constructor and is reached afterwards through Session.
        /// </summary>
        public ImportService([AllowNull] IQBSession session,  [AllowNull] IMappingService qbMappingService) : base(session)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (qbMappingService == null) throw new ArgumentNullException(nameof(qbMappingService));

            _qbMappingService = qbMappingService;
        }

        /// <summary>
        /// Builds a colon-separated QB path for a task, preferring mapped names. A mapping on the
        /// task itself wins. A nested task recurses to its parent, so the climb stops at the first
        /// mapped ancestor. A root task uses the project mapping, then the customer mapping, then a
        /// default Customers mapping, then raw names. Example: customer Acme, project Web, task
        /// Design with no mappings gives "Acme:Web:Design", provided escaping leaves those names
        /// unchanged.
        /// </summary>
        public string GetFullName(ITask task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));

            // Mapped values are returned as they are; only raw local names go through
            // EscapeNameForQB.
            var taskMapping = _qbMappingService.GetMappingItem(task);
            if (taskMapping != null)
            {
                return taskMapping.Value;
            }

            if (task.Parent == null)
            {
                var projectMapping = _qbMappingService.GetMappingItem(task.Project);
                if (projectMapping != null)
                {
                    return projectMapping.Value + ':' + task.Name.EscapeNameForQB();
                }

                // A customer that exists but has no mapping skips the default-mapping branch and
                // falls through to its own escaped name below.
                if (task.Project.Customer != null)
                {
                    var customerMapping = _qbMappingService.GetMappingItem(task.Project.Customer);

                    if (customerMapping != null)
                    {
                        return customerMapping.Value + ':' + task.Project.Name.EscapeNameForQB() + ':' + task.Name.EscapeNameForQB();
                    }
                }
                else
                {
                    // The default Customers mapping is consulted only when the project has no
                    // customer at all.
                    var customerDefault = _qbMappingService.GetDefaultMappingItem(MappingItemObjectType.Customers);
                    if (customerDefault != null)
                    {
                        return customerDefault.Value + ':' + task.Project.Name.EscapeNameForQB() + ':' + task.Name.EscapeNameForQB();
                    }
                }

                // Last resort: the customer's escaped name, or the resource text for an empty
                // customer, followed by project and task.
                return (task.Project.Customer != null ? task.Project.Customer.Name.EscapeNameForQB() 
                                                       : Resources.ImportService_EmptyCustomerName) 
                + ':' + task.Project.Name.EscapeNameForQB() + ':' + task.Name.EscapeNameForQB();
            }

            // Nested tasks append their escaped name to the parent's full path, so a task two
            // levels deep gives "Customer:Project:Parent:Child".
            return GetFullName(task.Parent) + ':' + task.Name.EscapeNameForQB();
        }

        /// <summary>
        /// Produces one New time record per entry; nothing is written to QuickBooks here, that
        /// happens in Import.
        /// </summary>
        public IList<IQBTimeTracking> GetTimeTracking(IEnumerable<ITimeEntry> timeEntries)
        {
            if (timeEntries == null) throw new ArgumentNullException(nameof(timeEntries));

            // ToList makes the session lookups and mapping additions happen during this call
            // rather than when the result is later enumerated.
            return timeEntries.Select(timeEntry =>
                           {
                               // Called for its side effects and its result discarded: it can add
                               // a mapping for an unmapped customer, which GetFullName then finds
                               // on the customer branch.
                               if (timeEntry.Task.Project.Customer != null) GetCustomers(timeEntry.Task.Project.Customer.Yield());

                               // GetEmployees returns one employee per input user, so First takes
                               // the employee for this entry's single user.
                               var qbEmployee = GetEmployees(timeEntry.User.Yield()).First();

                               // The job fetched by full path has its description and dates
                               // overwritten from the task on every entry.
                               var qbJob = Session.CustomerJobsService.GetJob(GetFullName(timeEntry.Task));
                               qbJob.Description = timeEntry.Task.Description;
                               qbJob.StartDate = timeEntry.Task.StartDate;
                               qbJob.EndDate = timeEntry.Task.EndDate;

                               // ItemService is not set here; Import cancels a billable record
                               // whose ItemService is still null.
                               IQBTimeTracking qbTimeTrack = new QBTimeTracking()
                               {
                                   Status = QBObjectStatus.New,
                                   Job = qbJob,
                                   Employee = qbEmployee,
                                   IsBillable = timeEntry.Billable,
                                   Notes = timeEntry.Description,
                                   Duration = timeEntry.Duration,
                                   TimeCreated = timeEntry.EntryDate
                               };
                               return qbTimeTrack;
                           }).ToList();
        }

        /// <summary>
        /// Same as the overload below with isUpdate false, so existing employees keep their QB
        /// email.
        /// </summary>
        public IList<IQBEmployee> GetEmployees(IEnumerable<IUser> users)
        {
            if (users == null) throw new ArgumentNullException(nameof(users));

            return GetEmployees(users, false);
        }
        /// <summary>
        /// When isUpdate is false, email is copied only onto employees that do not yet exist. When
        /// it is true, it is also copied onto existing ones, and an Exists status is moved to
        /// Update so the employee Import will write it.
        /// </summary>
        public IList<IQBEmployee> GetEmployees(IEnumerable<IUser> users, bool isUpdate)
        {
            if (users == null) throw new ArgumentNullException(nameof(users));

            return users.Select(user =>
            {
                // A mapped name is used as it is; otherwise the escaped user name becomes the
                // lookup key.
                var mappedName = _qbMappingService.GetMappingItemValue(user);

                var emp = Session.EmployeeService.GetEmployee(mappedName ?? user.Name.EscapeNameForQB());

                // Only unmapped users get a mapping, to the FullName the session returned, so
                // later calls look up the same employee.
                if (mappedName == null)
                {
                    _qbMappingService.Add(user, emp.FullName);
                }

                if (emp.Status == QBObjectStatus.New || isUpdate)
                {
                    emp.Email = user.Email;
                }

                if (emp.Status == QBObjectStatus.Exists && isUpdate)
                {
                    emp.Status = QBObjectStatus.Update;
                }

                return emp;
            }).ToList();
        }

        public IList<IQBCustomer> GetCustomers(IEnumerable<ICustomer> customers)
        {
            if (customers == null) throw new ArgumentNullException(nameof(customers));

            return GetCustomers(customers, false);
        }
        /// <summary>
        /// Follows the same pattern as GetEmployees but copies phones, fax, notes, company name and
        /// billing address.
        /// </summary>
        public IList<IQBCustomer> GetCustomers(IEnumerable<ICustomer> customers, bool isUpdate)
        {
            if (customers == null) throw new ArgumentNullException(nameof(customers));

            return customers.Select(customer =>
                                    {
                                        // The mapped name takes precedence over the customer's own
                                        // name, which is escaped only when no mapping exists.
                                        var mappedName = _qbMappingService.GetMappingItemValue(customer);

                                        var qbCustomerJob = Session.CustomerJobsService.GetCustomer(mappedName ?? customer.Name.EscapeNameForQB());

                                        if (mappedName == null)
                                        {
                                            _qbMappingService.Add(customer, qbCustomerJob.FullName);
                                        }

                                        // With isUpdate false an existing QB customer keeps its
                                        // data; a new one always gets the local values.
                                        if (qbCustomerJob.Status == QBObjectStatus.New || isUpdate)
                                        {
                                            qbCustomerJob.Phone = customer.Phone;
                                            qbCustomerJob.AltPhone = customer.AltPhone;
                                            qbCustomerJob.Fax = customer.Fax;
                                            qbCustomerJob.Notes = customer.Notes;
                                            qbCustomerJob.CompanyName = customer.Name;
                                            // The billing address is replaced by a fresh object
                                            // built from the local fields, not merged with an
                                            // existing one.
                                            qbCustomerJob.BillAddress = new QBAddress()
                                            {
                                                Country = customer.Country,
                                                State = customer.State,
                                                City = customer.City,
                                                PostalCode = customer.PostalCode,
                                                Addr1 = customer.Address1, 
                                                Addr2 = customer.Address2
                                            };
                                        }

                                        // Moving Exists to Update is what makes Import(customers)
                                        // send this customer to the session.
                                        if (qbCustomerJob.Status == QBObjectStatus.Exists && isUpdate)
                                        {
                                            qbCustomerJob.Status = QBObjectStatus.Update;
                                        }

                                        return qbCustomerJob;
                                    }).ToList();
        }

        /// <summary>
        /// For each record, makes sure its employee, customer and whole job chain exist in
        /// QuickBooks, checks the service item, then creates the time record. The three lists hold
        /// names handled earlier in this call, so a second record sharing an employee, customer or
        /// job does not request it again and is marked Created instead.
        /// </summary>
        public void Import(IList<IQBTimeTracking> timeEntries)
        {
            if (timeEntries == null) throw new ArgumentNullException(nameof(timeEntries));

            AnotarLogger.Debug("Method: 'Void Import(IList<IQBTimeTracking>)'. Line: ~192. QB Import TimeTracking");

            var importedJobs = new List<string>();
            var importedCustomers = new List<string>();
            var importedEmployees = new List<string>();

            foreach (var timeTracking in timeEntries)
            {
                #region Employees

                // Undefined is handled like New, so both go through the get-or-create path.
                if (timeTracking.Employee.Status == QBObjectStatus.New || timeTracking.Employee.Status == QBObjectStatus.Undefined)
                {
                    if (importedEmployees.All(imported => imported != timeTracking.Employee.Name))
                    {
                        // The employee object is replaced by the one the session returns, which
                        // carries its QB identity.
                        timeTracking.Employee = Session.EmployeeService.GetOrCreateEmployee(timeTracking.Employee.Name);
                        importedEmployees.Add(timeTracking.Employee.FullName);
                    }
                    else
                    {
                        // Already created in this call, as for jobs below.
                        timeTracking.Employee.Status = QBObjectStatus.Created;
                    }
                }
                #endregion

                #region Customers

                if (timeTracking.Job.Customer.Status == QBObjectStatus.New || timeTracking.Job.Customer.Status == QBObjectStatus.Undefined)
                {
                    if (importedCustomers.All(imported => imported != timeTracking.Job.Customer.Name))
                    {
                        // The customer object is replaced the same way; the replacement is then
                        // spread over the job chain below.
                        timeTracking.Job.Customer = Session.CustomerJobsService.GetOrCreateCustomer(timeTracking.Job.Customer.Name);
                        importedCustomers.Add(timeTracking.Job.Customer.Name);
                    }
                    else
                    {
                        timeTracking.Job.Customer.Status = QBObjectStatus.Created;
                    }
                }
                #endregion

                #region Jobs

                if (timeTracking.Job.Status == QBObjectStatus.New || timeTracking.Job.Status == QBObjectStatus.Undefined)
                {
                    // Walks up the parent chain so every ancestor job points at the customer
                    // resolved above before full names are computed.
                    for (var job = timeTracking.Job; job != null; job = job.Parent)
                    {
                        job.Customer = timeTracking.Job.Customer;
                    }
                    timeTracking.Job.FullName = timeTracking.Job.GetCurrentJobFullName();
                    // Walks from the top job down through ChildJob, so each parent is created
                    // before its child.
                    for (var job = timeTracking.Job.GetMasterJob(); job != null; job = job.ChildJob)
                    {
                        var fullName = job.GetCurrentJobFullName();
                        if (importedJobs.FirstOrDefault(imported => imported == fullName) != null)
                        {
                            job.Status = QBObjectStatus.Created;
                        }
                        else
                        {
                            var importedJob = Session.CustomerJobsService.GetOrCreateJob(fullName);
                            // Copies status, reason, EditSequence and ListId from the session's
                            // job onto the local one, leaving the other local fields as they are.
                            job.Status = importedJob.Status;
                            job.StatusReason = importedJob.StatusReason;
                            job.EditSequence = importedJob.EditSequence;
                            job.ListId = importedJob.ListId;
                            importedJobs.Add(fullName);
                        }
                    }
                }

                #endregion

                #region Items

                // An existing item is reloaded from the session by full name so the record refers
                // to current QB data.
                if (timeTracking.ItemService != null && timeTracking.ItemService.Status == QBObjectStatus.Exists)
                    timeTracking.ItemService = Session.ItemsService.GetItem(timeTracking.ItemService.FullName);
                // A billable record with no item is canceled but still handed to Create below,
                // where the time tracking service receives it with that status.
                if (timeTracking.IsBillable && timeTracking.ItemService == null)
                {
                    timeTracking.Status = QBObjectStatus.Canceled;
                    timeTracking.StatusReason = "The ItemService cannot be empty for Billable Time entry";
                    AnotarLogger.Debug("Method: 'Void Import(IList<IQBTimeTracking>)'. Line: ~285. QB CreateTimeTracking return Canceled: {0}", timeTracking.StatusReason);
                }

                #endregion
                
                Session.TimeTrackingService.Create(timeTracking);
            }
            // Reloaded once after the whole batch, not after each record.
            Session.ReloadData();
        }

        /// <summary>
        /// Sends Update-status employees first, then New ones; Exists, Created and other statuses
        /// are skipped.
        /// </summary>
        public void Import(IList<IQBEmployee> employees)
        {
            if (employees == null) throw new ArgumentNullException(nameof(employees));

            AnotarLogger.Debug("Method: 'Void Import(IList<IQBEmployee>)'. Line: ~296. QB Import Employees");

            foreach (var employee in employees.Where(employee => employee.Status == QBObjectStatus.Update))
            {
                Session.EmployeeService.Update(employee);
            }
            foreach (var employee in employees.Where(employee => employee.Status == QBObjectStatus.New))
            {
                Session.EmployeeService.Create(employee);
            }
            Session.ReloadData();
        }

        /// <summary>
        /// Same order as the employee overload: updates, then creations, then one reload.
        /// </summary>
        public void Import(IList<IQBCustomer> customers)
        {
            if (customers == null) throw new ArgumentNullException(nameof(customers));

            AnotarLogger.Debug("Method: 'Void Import(IList<IQBCustomer>)'. Line: ~313. QB Import Customers");

            foreach (var customer in customers.Where(customer => customer.Status == QBObjectStatus.Update))
            {
                Session.CustomerJobsService.Update(customer);
            }
            foreach (var customer in customers.Where(customer => customer.Status == QBObjectStatus.New))
            {
                Session.CustomerJobsService.Create(customer);
            }
            Session.ReloadData();
        }

        public override void SetListFilter<T>(ref T query)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));

            throw new NotImplementedException();
        }
    }
}
