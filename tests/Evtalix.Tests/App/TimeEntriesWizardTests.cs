using System;
using System.Linq;
using System.Xml.Linq;
using Evtalix.Framework;
using Evtalix.QuickBooks.App;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.App.ViewModels.TimeEntries;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Mapping;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.Tests.QuickBooks;
using Xunit;
using static Evtalix.QuickBooks.App.ViewModels.TimeEntries.EPTreeViewStepViewModel;

namespace Evtalix.Tests.App
{
    public class TimeEntriesWizardTests : IDisposable
    {
        private readonly AppTestHost _host = new AppTestHost();
        /// <summary>
        /// The same object is handed to the shell, so changing `IsTrial` or `Quantity` later takes
        /// effect without rebuilding the wizard.
        /// </summary>
        private readonly TestLicense _license = new TestLicense { IsTrial = true };
        /// <summary>
        /// Set by `OpenTreeStep`; each test calls that first.
        /// </summary>
        private TimeEntriesViewModel _wizard;

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// Opens the wizard from its tile and connects both steps; the company already holds the
        /// Easy Projects customer Northwind Traders with its project Web Shop as a job.
        /// </summary>
        private EPTreeViewStepViewModel OpenTreeStep(bool serverDown = false)
        {
            // The company file is XML. A nested `Customer` element is read as a job under that
            // customer, and it is written before connecting so that the session sees it.
            var company = XDocument.Load(_host.CompanyFile);
            company.Root.Add(new XElement("Customer", new XAttribute("Name", "Northwind Traders"),
                new XElement("Customer", new XAttribute("Name", "Web Shop"))));
            company.Save(_host.CompanyFile);

            // When `serverDown` is true, the server is stopped between the two connection steps,
            // so only the tree load fails.
            var shell = AppTestHost.OpenImportStep(_license, typeof(GoToTimeEntries), serverDown ? _host.Server.Dispose : (Action)null);
            _wizard = (TimeEntriesViewModel)shell.ActiveItem;
            return _wizard.EPTreeViewStepViewModel;
        }

        private static EPTreeViewStepViewModel LoadFirstTwoWeeksOfApril(EPTreeViewStepViewModel tree)
        {
            // Waits for the first load, then sets both dates before choosing `Custom`. The second
            // wait needs a non-empty tree, which the first load does not promise.
            AppTestHost.WaitFor(() => tree.TaskTreeRoots != null && !tree.BusyWatcher.IsBusy);
            tree.FromDate = new DateTime(2024, 4, 1);
            tree.ToDate = new DateTime(2024, 4, 12);
            tree.SelectedDateRange = DateRangeType.Custom;
            AppTestHost.WaitFor(() => tree.TaskTreeRoots.Any() && !tree.BusyWatcher.IsBusy);
            return tree;
        }

        /// <summary>
        /// `Single` fails the test if the child is missing or its name appears twice.
        /// </summary>
        private static GroupRow Node(GroupRow parent, string name)
        {
            return parent.Childs.Single(c => c.Name == name);
        }

        [Fact]
        public void ImportsTheTickedTimeEntriesIntoQuickBooks()
        {
            var tree = LoadFirstTwoWeeksOfApril(OpenTreeStep());

            // customer → project → task → subtask → entry, with the durations of the range
            Assert.Equal(new[] { "Fabrikam GmbH", "Northwind Traders" }, tree.TaskTreeRoots.Select(c => c.Name).OrderBy(n => n));
            var northwind = tree.TaskTreeRoots.Single(c => c.Name == "Northwind Traders");
            var webShop = Node(northwind, "Web Shop");
            var homePage = Node(Node(webShop, "Design"), "Home page");
            // The customer's sum adds up every entry in the range under it, here 16.75 hours. The
            // two entries under the subtask are 2.5 and 4 hours.
            Assert.Equal(16.75m, northwind.DurationSum);
            Assert.Equal(new[] { 2.5m, 4m }, homePage.Childs.Cast<TimeEntryGroup>().Select(e => e.Duration).OrderBy(d => d));
            Assert.Equal(2m, Node(Node(Node(tree.TaskTreeRoots.Single(c => c.Name == "Fabrikam GmbH"), "Showroom App"), "Catalogue"), "Photos").DurationSum);
            // what the company already holds is mapped by name
            Assert.Equal("Northwind Traders", northwind.AutoMappedQBObject.FullName);
            // Names that already exist in the company are matched automatically. A job's full name
            // joins its customer and its own name with a colon.
            Assert.Equal("Northwind Traders:Web Shop", webShop.AutoMappedQBObject.FullName);
            // Nodes with no matching name stay unmapped and are created on import.
            Assert.Null(Node(webShop, "Design").AutoMappedQBObject);

            // untick Dana's home page entry, map Inventory Sync by hand
            homePage.Childs.Cast<TimeEntryGroup>().Single(e => e.UserName == "Dana Lee").Selected = false;
            // Maps a project by hand to an existing job; its tasks are then placed under that job.
            Node(northwind, "Inventory Sync").QBObject = tree.QBJobs.Single(j => j.FullName == "Acme Corp:Website");
            tree.NextCommand.Execute(null);

            AppTestHost.WaitFor(() => _wizard.ActiveItem is PreviewStepViewModel);
            var preview = _wizard.PreviewStepViewModel;
            // The five ticked entries reach the preview; the unticked one is left out.
            Assert.Equal(new[] { "Field list", "Payment form", "Review", "Shoot", "Sketches" }, preview.QBTimeTrackings.Select(t => t.Notes).OrderBy(n => n));
            Assert.All(preview.QBTimeTrackings, t => Assert.Contains(t.Employee, preview.QBEmployees));
            Assert.All(preview.QBTimeTrackings, t => Assert.Contains(t.Job, preview.QBJobs));
            // A task under the hand-mapped project becomes a job one level below the chosen job.
            Assert.Equal("Acme Corp:Website:Mapping", preview.QBTimeTrackings.Single(t => t.Notes == "Field list").Job.FullName);
            var consulting = preview.QBItemsServices.Single(i => i.Name == "Consulting");
            preview.SelectedItemService = consulting;
            // Choosing an item service on the preview sets it on every entry; the wait covers the
            // update finishing later.
            AppTestHost.WaitFor(() => preview.QBTimeTrackings.All(t => t.ItemService == consulting));
            var entries = preview.QBTimeTrackings;
            preview.ImportCommand.Execute(null);

            AppTestHost.WaitFor(() => _wizard.ActiveItem is FinishStepViewModel && _wizard.FinishStepViewModel.Results != null);
            // The finish results must hold the previewed entries, in the same order.
            Assert.Equal(entries, _wizard.FinishStepViewModel.Results.OfType<IQBTimeTracking>());
            Assert.All(entries, t => Assert.Equal(QBObjectStatus.Created, t.Status));
            Assert.Equal(new DateTime(2024, 4, 11), entries.Single(t => t.Notes == "Shoot").TimeCreated);

            var session = new QBSession(QuickBooksTestData.Settings(_host.CompanyFile));
            var stored = session.TimeTrackingService.GetTimeEntries();
            var shoot = stored.Single(t => t.Notes == "Shoot");
            // A new session reads what was stored: the duration in hours, billable by default,
            // with the employee and the job path built from customer, project, task and subtask.
            Assert.Equal(TimeSpan.FromHours(2), shoot.Duration);
            Assert.True(shoot.IsBillable);
            Assert.Equal("Dana Lee", shoot.Employee.Name);
            Assert.Equal("Fabrikam GmbH:Showroom App:Catalogue:Photos", shoot.Job.FullName);
            // The entry whose item is not billable is stored as not billable.
            Assert.False(stored.Single(t => t.Notes == "Review").IsBillable);
            Assert.Equal(5, stored.Count(t => entries.Any(e => e.Notes == t.Notes)));
            // Every user with an imported entry exists as an employee afterwards.
            Assert.Subset(session.EmployeeService.GetAll().Select(e => e.Name).ToList().ToHashSet(), new[] { "Ann Adams", "Dana Lee", "Paul Morgan" }.ToHashSet());
            Assert.Contains(session.CustomerJobsService.GetCustomers(), c => c.Name == "Fabrikam GmbH");
            // The hand mapping is saved under project id 2.
            Assert.Equal("Acme Corp:Website", session.MappingService.GetMappingItemValue(MappingItemObjectType.Projects, 2));
            var range = new QBSettingsManager().LoadAppSettings();
            // The range chosen on the tree is stored in the app settings.
            Assert.Equal(new object[] { DateRangeType.Custom, new DateTime(2024, 4, 1), new DateTime(2024, 4, 12) },
                new object[] { range.TimeEntry_Import_DataRangeType, range.TimeEntry_Import_DataFrom, range.TimeEntry_Import_DataTo });
        }

        [Fact]
        public void ChecksThatStopTheImportAreNotified()
        {
            var tree = LoadFirstTwoWeeksOfApril(OpenTreeStep());
            var notifications = _wizard.NotificationsViewModel;

            // nothing ticked
            foreach (var entry in tree.TaskTreeRoots.SelectMany(c => c.AllChilds).OfType<TimeEntryGroup>())
            {
                // Unticks every entry below every root.
                entry.Selected = false;
            }
            tree.NextCommand.Execute(null);
            AppTestHost.WaitFor(() => notifications.Notifications.Any());
            Assert.Equal(Resources.EPTreeViewStepViewModel_NoSelectedTimes, notifications.Notifications.Single());

            // more Easy Projects users than seats, and no trial
            _license.IsTrial = false;
            // The entries are still unticked, yet the seat message is the one shown, so the seat
            // check runs before the empty-selection check. The expected text is formatted with 4
            // and 10.
            _license.Quantity = 4;
            notifications.Clear();
            tree.NextCommand.Execute(null);
            AppTestHost.WaitFor(() => notifications.Notifications.Any());
            Assert.Equal(string.Format(Resources.Common_Invalid_LicenseCount, 4, 10), notifications.Notifications.Single());
            Assert.IsType<EPTreeViewStepViewModel>(_wizard.ActiveItem);
            // The failed check wrote nothing: an entry that would have been imported is not in the
            // company.
            Assert.DoesNotContain(new QBSession(QuickBooksTestData.Settings(_host.CompanyFile)).TimeTrackingService.GetTimeEntries(), t => t.Notes == "Sketches");
        }

        [Fact]
        public void AServerThatIsDownLeavesTheTreeEmptyWithANotification()
        {
            var tree = OpenTreeStep(serverDown: true);

            AppTestHost.WaitFor(() => _wizard.NotificationsViewModel.Notifications.Any() && !tree.BusyWatcher.IsBusy);
            // A failed load leaves the roots null.
            Assert.Null(tree.TaskTreeRoots);

            // a new range reloads, and its failure is notified too
            _wizard.NotificationsViewModel.Clear();
            // The notifications were cleared first, so the wait below can only pass on a new
            // failure caused by the reload.
            tree.FromDate = new DateTime(2024, 4, 1);
            tree.ToDate = new DateTime(2024, 4, 12);
            tree.SelectedDateRange = DateRangeType.Custom;
            AppTestHost.WaitFor(() => _wizard.NotificationsViewModel.Notifications.Any() && !tree.BusyWatcher.IsBusy);
        }
    }
}
