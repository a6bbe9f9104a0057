/*
 * Drives the QuickBooks services through QBSession as the app uses them, with each test on its own
 * company file made by QuickBooksTestData. Imports take two steps: an ImportService Get call turns
 * app data into QuickBooks objects and marks each one New, Exists or Update against the company
 * lists, then Import acts on those marks and records Created, Updated or Canceled on the same
 * objects. The mapping service remembers which QuickBooks name each app object was matched to, and
 * it can save and reload that table.
 */
using System;
using System.IO;
using System.Linq;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Mapping;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices.Contracts;
using Evtalix.QuickBooks.Services.SessionFramework;
using Xunit;
// The import's inputs are the app's own data classes, as the program hands them in.
using User = Evtalix.QuickBooks.App.Models.QBImport.UserData;
using Customer = Evtalix.QuickBooks.App.Models.QBImport.CustomerData;
using Project = Evtalix.QuickBooks.App.Models.QBImport.ProjectData;
using Task = Evtalix.QuickBooks.App.Models.QBImport.TaskData;
using TimeEntry = Evtalix.QuickBooks.App.Models.QBImport.TimeEntryData;

namespace Evtalix.Tests.QuickBooks
{
    /// <summary>
    /// The QuickBooks jobs, through QBSession as the app joins it, on a company file each test makes.
    /// </summary>
    [Collection("QuickBooks")]
    public class QBSessionTests
    {
        [Fact]
        public void OpensTheCompanyAndRefusesAMissingOne()
        {
            // BeginSession on a real company file opens the session and reports the file path and
            // an SDK version of 12.
            var file = QuickBooksTestData.NewCompanyFile();
            using (var session = new QBSession(QuickBooksTestData.Settings(file)))
            {
                session.BeginSession();

                Assert.True(session.IsSessionOpen);
                Assert.Equal(file, session.GetCompanyFileName());
                Assert.Equal("12", session.GetSdkVersion());
            }

            // A fresh GUID name in the temp folder names a file that does not exist; the failed
            // BeginSession must name it in the QBException and leave neither session nor
            // connection open.
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            using (var session = new QBSession(QuickBooksTestData.Settings(missing)))
            {
                var error = Assert.Throws<QBException>(() => session.BeginSession());
                Assert.Contains(missing, error.Message);
                Assert.False(session.IsSessionOpen);
                Assert.False(session.IsConnectionOpen);
            }
        }

        [Fact]
        public void ReadsTheLists()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                Assert.Equal(new[] { "Acme Corp", "Globex", "Initech" }, session.Customers.Select(c => c.Name));
                // CustomerJobs holds five rows, for customers and their jobs together; each row's
                // Name is the customer's, so the Design job's row is called Acme Corp and its path
                // sits in Job.FullName.
                Assert.Equal(5, session.CustomerJobs.Count);
                Assert.Equal(5, session.CustomerJobsService.GetCountOfCustomerJobs());
                var design = session.CustomerJobs.Single(c => c.Job.FullName == "Acme Corp:Website:Design");
                Assert.Equal("Acme Corp", design.Name);
                Assert.Equal("Website", design.Job.Parent.Name);
                // Of the rows named Acme Corp, exactly one has IsCustomerJob set; Single would
                // throw otherwise.
                var acme = session.CustomerJobs.Single(c => c.Name == "Acme Corp" && c.Job.IsCustomerJob);
                Assert.Equal("Acme Corporation", acme.CompanyName);
                Assert.Equal("Springfield", acme.BillAddress.City);
                Assert.Equal(new[] { "US", "US" }, new[] { acme.BillAddress.Country, acme.ShipAddress.Country });
                Assert.Equal("555-0100", acme.Phone);

                // The names list mixes types in this order; the counts below split it into three
                // employees, one vendor and one other name, and only Pat Doe lacks payroll info.
                Assert.Equal(new[] { "John Smith", "Mary Jones", "Pat Doe", "Bob Builder", "Sam Helper" }, session.Employees.Select(e => e.Name));
                Assert.Equal(new[] { "Employee", "Employee", "Employee", "Vendor", "Other Name" }, session.Employees.Select(e => e.NameOfType));
                Assert.Equal(new[] { true, true, false, true, true }, session.Employees.Select(e => e.HasPayrollInfo));
                // Index 1 is Mary Jones.
                Assert.True(session.Employees[1].IsUsingTimeDataToCreatePaychecks);
                Assert.Equal(3, session.EmployeeService.GetCountOfEmployees());
                Assert.Equal(1, session.EmployeeService.GetCountOfVendors());
                Assert.Equal(1, session.EmployeeService.GetCountOfOtherNames());

                var consulting = session.Items.First();
                Assert.Equal(new[] { "Consulting", "Support" }, session.Items.Select(i => i.FullName));
                Assert.Equal(120, consulting.Price);
                Assert.Equal("Consulting Income", consulting.Account.FullName);

                // The inactive Old Savings still appears in the list and in the count of 3.
                Assert.Equal(new[] { "Consulting Income", "Checking", "Old Savings" }, session.Accounts.Select(a => a.FullName));
                Assert.Equal(AccountType.atBank, session.Accounts[1].AccountType);
                Assert.Equal(2500, session.Accounts[1].Balance);
                Assert.False(session.Accounts[2].IsActive);
                Assert.Equal(3, session.AccountsService.GetCountOfAccounts());
            }
        }

        [Fact]
        public void ImportsUsersAsEmployees()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                var newUser = new User { Id = 7001, Name = "Lena Nowak", Email = "lena@example.com" };
                var existingUser = new User { Id = 7002, Name = "John Smith", Email = "john.smith@example.com" };

                // Users are matched to employees by name: Lena Nowak is New and John Smith Exists.
                var employees = session.ImportService.GetEmployees(new[] { newUser, existingUser });
                Assert.Equal(new[] { QBObjectStatus.New, QBObjectStatus.Exists }, employees.Select(e => e.Status).ToArray());
                session.ImportService.Import(employees);

                Assert.Equal(new[] { QBObjectStatus.Created, QBObjectStatus.Exists }, employees.Select(e => e.Status).ToArray());
                Assert.Equal("lena@example.com", session.EmployeeService.GetEmployee("Lena Nowak").Email);
                Assert.Equal("john@example.com", session.EmployeeService.GetEmployee("John Smith").Email);
                // Both users now map to their QuickBooks names, whether the employee was created
                // or matched.
                Assert.Equal("Lena Nowak", session.MappingService.GetMappingItemValue(newUser));
                Assert.Equal("John Smith", session.MappingService.GetMappingItemValue(existingUser));

                // Passing true asks for updates: the matched employee is marked Update, and Import
                // then writes the user's email over the stored one.
                var updates = session.ImportService.GetEmployees(new[] { existingUser }, true);
                Assert.Equal(QBObjectStatus.Update, updates.Single().Status);
                session.ImportService.Import(updates);

                Assert.Equal(QBObjectStatus.Updated, updates.Single().Status);
                Assert.Equal("john.smith@example.com", session.EmployeeService.GetEmployee("John Smith").Email);
            }
        }

        [Fact]
        public void ImportsCustomers()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                var customer = new Customer
                {
                    Id = 7101, Name = "Umbrella", Phone = "555-0300", Fax = "555-0301", Notes = "Met at the fair",
                    Address1 = "5 Oak Ave", City = "Raccoon City", State = "MO", PostalCode = "65001", Country = "US"
                };

                var customers = session.ImportService.GetCustomers(new[] { customer });
                Assert.Equal(QBObjectStatus.New, customers.Single().Status);
                session.ImportService.Import(customers);

                Assert.Equal(QBObjectStatus.Created, customers.Single().Status);
                var stored = session.CustomerJobsService.GetCustomers().Single(c => c.Name == "Umbrella");
                // CompanyName is filled from the customer's Name, and Address1 lands in
                // BillAddress.Addr1.
                Assert.Equal("Umbrella", stored.CompanyName);
                Assert.Equal("555-0300", stored.Phone);
                Assert.Equal("555-0301", stored.Fax);
                Assert.Equal("Met at the fair", stored.Notes);
                Assert.Equal("5 Oak Ave", stored.BillAddress.Addr1);
                Assert.Equal("Raccoon City", stored.BillAddress.City);
                Assert.Equal("65001", stored.BillAddress.PostalCode);
                Assert.Equal("Umbrella", session.MappingService.GetMappingItemValue(customer));
            }
        }

        [Fact]
        public void ImportsTimeEntries()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                var task = new Task
                {
                    Id = 7201, Name = "Backend", Description = "API work",
                    Project = new Project { Id = 7202, Name = "App", Customer = new Customer { Id = 7203, Name = "Hooli" } }
                };
                var entry = new TimeEntry
                {
                    Id = 7204, User = new User { Id = 7205, Name = "Nina Park" }, Task = task, Billable = true,
                    Duration = new TimeSpan(1, 30, 0), EntryDate = new DateTime(2024, 2, 5), Description = "Endpoints"
                };

                // A second entry of the same new employee and customer, which the first creates,
                // of more than a day.
                var second = new TimeEntry
                {
                    Id = 7206, User = entry.User, Task = task, Duration = new TimeSpan(1, 2, 45, 0),
                    EntryDate = new DateTime(2024, 2, 6), Description = "Reviews"
                };

                // Both entries come from one GetTimeTracking call and share a new user and a new
                // customer, project and task; Import must create those once and report Created on
                // both entries.
                var entries = session.ImportService.GetTimeTracking(new[] { entry, second });
                var timeTracking = entries[0];
                Assert.Equal("Hooli:App:Backend", timeTracking.Job.FullName);
                foreach (var t in entries)
                {
                    // An item is set on every entry, since a billable entry without an ItemService
                    // is canceled.
                    t.ItemService = session.ItemsService.GetItem("Consulting");
                }
                session.ImportService.Import(entries);

                Assert.Equal(QBObjectStatus.Created, timeTracking.Status);
                Assert.Equal(QBObjectStatus.Created, timeTracking.Employee.Status);
                Assert.Equal(QBObjectStatus.Created, timeTracking.Job.Customer.Status);
                Assert.Equal(QBObjectStatus.Created, timeTracking.Job.Parent.Status);
                Assert.Equal(QBObjectStatus.Created, timeTracking.Job.Status);
                // TimeCreated takes the entry's date.
                Assert.Equal(new DateTime(2024, 2, 5), timeTracking.TimeCreated);
                Assert.Equal(QBObjectStatus.Created, entries[1].Employee.Status);
                Assert.Equal(QBObjectStatus.Created, entries[1].Job.Customer.Status);
                Assert.Contains(session.CustomerJobs, c => c.Job.FullName == "Hooli:App:Backend");

                var stored = session.TimeTrackingService.GetTimeEntries().Single(t => t.Notes == "Endpoints");
                Assert.Equal(new TimeSpan(1, 30, 0), stored.Duration);
                // A duration longer than a day is kept whole: 1 day, 2 hours and 45 minutes is
                // stored as 26:45.
                Assert.Equal(new TimeSpan(26, 45, 0), session.TimeTrackingService.GetTimeEntries().Single(t => t.Notes == "Reviews").Duration);
                Assert.True(stored.IsBillable);
                Assert.Equal("Nina Park", stored.Employee.Name);
                Assert.Equal("Hooli", stored.Job.Customer.Name);
                Assert.Equal("Hooli:App:Backend", stored.Job.FullName);
                // Three is the one seeded entry plus the two imported.
                Assert.Equal(3, session.TimeTrackingService.GetCountOfTimeEntries());
            }
        }

        [Fact]
        public void CreatesAnAccountAndAServiceItemWhenMissing()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                // GetOrCreateAccount reports Exists for a stored account, active or not,
                // Successfully when it creates one, and then Exists for the new name in any case.
                Assert.Equal(QBObjectStatus.Exists, session.AccountsService.GetOrCreateAccount("Checking").Status);
                Assert.Equal(QBObjectStatus.Exists, session.AccountsService.GetOrCreateAccount("Old Savings").Status);
                Assert.Equal(QBObjectStatus.Successfully, session.AccountsService.GetOrCreateAccount("Travel Income").Status);
                Assert.Equal(QBObjectStatus.Exists, session.AccountsService.GetOrCreateAccount("travel income").Status);

                Assert.Equal(QBObjectStatus.Exists, session.ItemsService.GetOrCreateItem("Support").Status);
                // Items follow the same pattern: Support exists and Training is created.
                Assert.Equal(QBObjectStatus.Successfully, session.ItemsService.GetOrCreateItem("Training").Status);

                // The session's lists are read again here so that the created account and item
                // show in Accounts and Items.
                session.ReloadData();
                Assert.Contains(session.Accounts, a => a.FullName == "Travel Income" && a.IsActive);
                Assert.Contains(session.Items, i => i.FullName == "Training" && i.ItemType == QBItemType.Service);
                // Four is the three seeded accounts plus Travel Income.
                Assert.Equal(4, session.AccountsService.GetCountOfAccounts());
            }
        }

        [Fact]
        public void MappingServiceSavesAndLoadsItsTable()
        {
            var user = new User { Id = 7301, Name = "Mapped User" };
            var service = new QBMappingService();
            // The table is saved and then read through a fresh instance, so the check shows saved
            // data and not this instance's memory.
            service.Add(user, "Mapped Employee");
            service.Save();

            // Lookup by type and id finds the same entry that lookup by object uses.
            Assert.Equal("Mapped Employee", new QBMappingService().GetMappingItemValue(MappingItemObjectType.Users, 7301));

            // After removing and saving again, the fresh instance finds no entry and returns null.
            service.Remove(user);
            service.Save();
            Assert.Null(new QBMappingService().GetMappingItemValue(user));
        }
    }
}
