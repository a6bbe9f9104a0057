using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.QuickBooks.App;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Customers;
using Evtalix.QuickBooks.App.ViewModels.Users;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Mapping;
using Evtalix.Tests.QuickBooks;
using Xunit;

namespace Evtalix.Tests.App
{
    /// <summary>
    /// The users and customers wizards from the shell's composition, against both stand-ins.
    /// </summary>
    public class ImportWizardsTests : IDisposable
    {
        private readonly AppTestHost _host = new AppTestHost();

        public ImportWizardsTests()
        {
            // The mapping table is stored per user: each test starts from an empty one.
            new QBMappingService(new List<MappingItem>()).Save();
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// Opens a separate session on the test's company copy to read what the import wrote.
        /// Callers dispose it with `using`.
        /// </summary>
        private QBSession Company()
        {
            return new QBSession(QuickBooksTestData.Settings(_host.CompanyFile));
        }

        /// <summary>
        /// Waits for all four rows from the sample data and for the step to be idle. Reading the
        /// rows earlier could see a partial or null list.
        /// </summary>
        private static EPUsersStepViewModel LoadedUsersStep(ShellViewModel shell)
        {
            var step = shell.Users.EPUsersStepViewModel;
            AppTestHost.WaitFor(() => step.UsersData?.Count == 4 && !step.BusyWatcher.IsBusy);
            return step;
        }

        /// <summary>
        /// The same wait for the three customer rows.
        /// </summary>
        private static EPCustomersStepViewModel LoadedCustomersStep(ShellViewModel shell)
        {
            var step = shell.Customers.EPCustomersStepViewModel;
            AppTestHost.WaitFor(() => step.CustomersData?.Count == 3 && !step.BusyWatcher.IsBusy);
            return step;
        }

        /// <summary>
        /// Runs what the Dispatcher queued from the row changes before pressing Next, waits for a
        /// notification, and returns it. `Single` also fails the test if a second notification
        /// appears.
        /// </summary>
        private static string NextFails(StepViewModelBase step, NotificationsViewModel notifications)
        {
            AppTestHost.DoEvents();
            step.NextCommand.Execute(null);
            AppTestHost.WaitFor(() => notifications.Notifications.Any());
            return notifications.Notifications.Single();
        }

        [Fact]
        public void ImportsTheTickedUsersAsEmployeesAndSavesTheMapping()
        {
            // Stores a mapping for user id 2 before the wizard opens, so the second row must come
            // up already linked to that existing employee.
            new QBMappingService(new List<MappingItem> { new MappingItem { Type = MappingItemObjectType.Users, Key = 2, Value = "Pat Doe" } }).Save();
            var shell = AppTestHost.OpenImportStep(new TestLicense { IsTrial = true }, typeof(GoToUsers));
            var step = LoadedUsersStep(shell);

            // Each row is shown as name, role and linked employee; an empty last part means the
            // row has no link yet.
            Assert.Equal(new[] { "Ann Adams|Administrator|", "Paul Morgan|Project Manager|Pat Doe", "Dana Lee|Developer|", "Gary Guest|Limited Access User|" },
                step.UsersData.Select(u => u.UserName + "|" + u.RoleName + "|" + u.Employee?.FullName));
            // The fourth row is unticked and the third is linked by hand to an existing employee.
            // `IsUpdateExistsData` makes linked rows update that employee instead of creating one.
            step.UsersData[3].Checked = false;
            step.UsersData[2].Employee = step.QBEmployees.Single(e => e.FullName == "Mary Jones");
            step.IsUpdateExistsData = true;
            AppTestHost.DoEvents();
            step.NextCommand.Execute(null);

            AppTestHost.WaitFor(() => shell.Users.ActiveItem is FinishStepViewModelBase);
            // The rows trace through as follows: the first row had no link and is created; the
            // second (mapped beforehand) and the third (linked by hand) are updated; the unticked
            // fourth row gives no result.
            Assert.Equal(new[] { "Ann Adams Created", "Pat Doe Updated", "Mary Jones Updated" },
                shell.Users.FinishStepViewModel.Results.Select(r => r.FullName + " " + r.Status));
            using (var company = Company())
            {
                // Emails are looked up by employee name. The linked employees keep their own names
                // but take the source users' emails.
                var emails = company.Employees.ToDictionary(e => e.Name, e => e.Email);
                Assert.Equal(new[] { "ann.adams@example.com", "paul.morgan@example.com", "dana.lee@example.com" },
                    new[] { emails["Ann Adams"], emails["Pat Doe"], emails["Mary Jones"] });
                Assert.False(emails.ContainsKey("Gary Guest"));
            }
            // A new mapping service reads the saved table: ids 1 to 3 map to the employee each row
            // ended on, and id 4 stays unmapped because it was unticked.
            var mapping = new QBMappingService();
            Assert.Equal(new[] { "Ann Adams", "Pat Doe", "Mary Jones", null },
                new[] { 1, 2, 3, 4 }.Select(id => mapping.GetMappingItemValue(MappingItemObjectType.Users, id)));
        }

        [Fact]
        public void ImportsTheTickedCustomersAndSavesTheMapping()
        {
            var shell = AppTestHost.OpenImportStep(new TestLicense { IsTrial = true }, typeof(GoToCustomers));
            var step = LoadedCustomersStep(shell);

            Assert.True(step.IsEnabled);
            // Each row is joined as name, phone, city, first address line and linked customer; no
            // row starts out linked.
            Assert.Equal(new[] { "Northwind Traders|206-555-0101|Seattle|1200 Pine Street|", "Contoso Ltd|512-555-0110|Austin|88 Congress Avenue|", "Fabrikam GmbH|+49 30 5550120|Berlin|Invalidenstrasse 7|" },
                step.CustomersData.Select(c => c.CustomerName + "|" + c.Phone + "|" + c.City + "|" + c.Address1 + "|" + c.Customer?.FullName));
            // The third row is unticked and the second is linked by hand to an existing customer.
            step.CustomersData[2].Checked = false;
            step.CustomersData[1].Customer = step.QBCustomers.Single(c => c.FullName == "Globex");
            step.IsUpdateExistsData = true;
            AppTestHost.DoEvents();
            step.NextCommand.Execute(null);

            AppTestHost.WaitFor(() => shell.Customers.ActiveItem is FinishStepViewModelBase);
            Assert.Equal(new[] { "Northwind Traders Created", "Globex Updated" },
                shell.Customers.FinishStepViewModel.Results.Select(r => r.FullName + " " + r.Status));
            using (var company = Company())
            {
                var northwind = company.Customers.Single(c => c.Name == "Northwind Traders");
                // The created customer carries fields the grid does not show, such as fax, notes,
                // second address line, state and postal code.
                Assert.Equal(new[] { "206-555-0101", "206-555-0103", "Wholesale food", "1200 Pine Street", "Suite 400", "Seattle", "WA", "98101" },
                    new[] { northwind.Phone, northwind.Fax, northwind.Notes, northwind.BillAddress.Addr1, northwind.BillAddress.Addr2,
                        northwind.BillAddress.City, northwind.BillAddress.State, northwind.BillAddress.PostalCode });
                var globex = company.Customers.Single(c => c.Name == "Globex");
                // The linked customer keeps its own name but takes the source's company name,
                // phone, notes and city.
                Assert.Equal(new[] { "Contoso Ltd", "512-555-0110", "Software reseller", "Austin" },
                    new[] { globex.CompanyName, globex.Phone, globex.Notes, globex.BillAddress.City });
                Assert.DoesNotContain(company.Customers, c => c.Name == "Fabrikam GmbH");
            }
            var mapping = new QBMappingService();
            Assert.Equal(new[] { "Northwind Traders", "Globex", null },
                new[] { 1, 2, 3 }.Select(id => mapping.GetMappingItemValue(MappingItemObjectType.Customers, id)));
        }

        [Fact]
        public void NothingTickedIsNotifiedAndNothingIsImported()
        {
            var license = new TestLicense { IsTrial = true };
            var shell = AppTestHost.OpenImportStep(license, typeof(GoToUsers));
            foreach (var row in LoadedUsersStep(shell).UsersData)
            {
                row.Checked = false;
            }
            // Next with no ticked row notifies and does not leave the step. The same check is then
            // run on the customers wizard, opened with the same licence.
            Assert.Equal(Resources.EPUsersStepView_NoSelectedUsers, NextFails(shell.Users.EPUsersStepViewModel, shell.Users.NotificationsViewModel));

            shell = AppTestHost.OpenImportStep(license, typeof(GoToCustomers));
            foreach (var row in LoadedCustomersStep(shell).CustomersData)
            {
                row.Checked = false;
            }
            Assert.Equal(Resources.EPCustomersStepView_NoSelectedCustomers, NextFails(shell.Customers.EPCustomersStepViewModel, shell.Customers.NotificationsViewModel));
            AssertNothingImported();
        }

        [Fact]
        public void TheSeatCheckStopsTheImportWhenNotATrial()
        {
            var license = new TestLicense { Quantity = 5 };
            // The expected text is the resource formatted with 5 and 10; the step must produce it
            // word for word.
            var message = string.Format(Resources.Common_Invalid_LicenseCount, 5, 10);
            var shell = AppTestHost.OpenImportStep(license, typeof(GoToUsers));
            // `IsTrial` is false here, so the seat check applies before any import.
            Assert.Equal(message, NextFails(LoadedUsersStep(shell), shell.Users.NotificationsViewModel));

            shell = AppTestHost.OpenImportStep(license, typeof(GoToCustomers));
            Assert.Equal(message, NextFails(LoadedCustomersStep(shell), shell.Customers.NotificationsViewModel));
            AssertNothingImported();
        }

        [Theory]
        [InlineData(typeof(GoToUsers))]
        [InlineData(typeof(GoToCustomers))]
        public void AServerThatIsDownIsNotifiedAndNextStillSaysWhy(Type tile)
        {
            // The server is stopped between the two connection steps, so connecting succeeds but
            // loading the rows on the third step fails.
            var shell = AppTestHost.OpenImportStep(new TestLicense { IsTrial = true }, tile, _host.Server.Dispose);
            var users = tile == typeof(GoToUsers);
            var step = users ? (StepViewModelBase)shell.Users.EPUsersStepViewModel : shell.Customers.EPCustomersStepViewModel;
            var notifications = users ? shell.Users.NotificationsViewModel : shell.Customers.NotificationsViewModel;

            AppTestHost.WaitFor(() => notifications.Notifications.Any() && !step.BusyWatcher.IsBusy);
            // A failed load leaves the rows null, not an empty list.
            Assert.Null(users ? (object)shell.Users.EPUsersStepViewModel.UsersData : shell.Customers.EPCustomersStepViewModel.CustomersData);

            // Next on the step that has no rows reports the server again, not a missing list
            step.NextCommand.Execute(null);
            // The second notification must be the same text as the first, which shows that Next
            // reported the server error again.
            AppTestHost.WaitFor(() => notifications.Notifications.Count == 2);
            Assert.Equal(notifications.Notifications[0], notifications.Notifications[1]);
        }

        /// <summary>
        /// Counts the company's employees and customers. A failed import must leave them at the
        /// five and three these checks expect.
        /// </summary>
        private void AssertNothingImported()
        {
            using (var company = Company())
            {
                Assert.Equal(5, company.Employees.Count);
                Assert.Equal(3, company.Customers.Count);
            }
        }
    }
}
