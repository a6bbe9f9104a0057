/*
 * Checks rules of the QuickBooks services on a session with seeded company data: why time entries
 * get canceled, how job full names are built and looked up, case-insensitive comparers, and how a
 * rejected create or update is recorded on the object rather than thrown. Sharing the xUnit
 * collection keeps these tests from running in parallel with the other QuickBooks class.
 */
using System;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices;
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
    /// The rules the QuickBooks jobs rest on: cancelled entries, full names and rejected requests.
    /// </summary>
    [Collection("QuickBooks")]
    public class QBRulesTests
    {
        [Fact]
        public void TimeEntriesThatCannotBeAddedAreCanceled()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                var task = new Task
                {
                    Id = 7401, Name = "Design",
                    Project = new Project { Id = 7402, Name = "Website", Customer = new Customer { Id = 7403, Name = "Acme Corp" } }
                };
                // Both entries fall on the existing Acme Corp:Website:Design job, so only the
                // employee data and the item decide what happens to them.
                var entries = session.ImportService.GetTimeTracking(new[]
                {
                    new TimeEntry { Id = 7404, User = new User { Id = 7405, Name = "Pat Doe" }, Task = task, Duration = TimeSpan.FromHours(1), Description = "No payroll" },
                    new TimeEntry { Id = 7406, User = new User { Id = 7407, Name = "John Smith" }, Task = task, Duration = TimeSpan.FromHours(1), Description = "No item", Billable = true }
                });
                Assert.Equal(QBObjectStatus.Exists, entries[0].Job.Status);

                session.ImportService.Import(entries);

                // Pat Doe is seeded without payroll info, and a billable entry needs an
                // ItemService; Import cancels each entry with its reason instead of throwing.
                Assert.Equal(QBObjectStatus.Canceled, entries[0].Status);
                Assert.Equal("The PayrollInfo cannot be empty.", entries[0].StatusReason);
                Assert.Equal(QBObjectStatus.Canceled, entries[1].Status);
                Assert.Equal("The ItemService cannot be empty for Billable Time entry", entries[1].StatusReason);
                // The count stays at the one seeded time entry, so neither entry was written.
                Assert.Equal(1, session.TimeTrackingService.GetCountOfTimeEntries());
            }
        }

        [Fact]
        public void FullNamesAreBuiltAndSplitOnColons()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                var user = new User { Id = 7501, Name = "John Smith" };
                var task = new Task
                {
                    Id = 7502, Name = "Build: phase 1",
                    Project = new Project { Id = 7503, Name = "App", Customer = new Customer { Id = 7504, Name = "Hooli" } }
                };
                var subtask = new Task { Id = 7505, Name = "QA", Parent = task, Project = task.Project };
                var internalTask = new Task { Id = 7506, Name = "Admin", Project = new Project { Id = 7507, Name = "Internal" } };
                var entries = session.ImportService.GetTimeTracking(new[] { task, subtask, internalTask }.Select(t => new TimeEntry { User = user, Task = t }));
                // A colon inside a name becomes a space, so Build: phase 1 gives two spaces; a
                // subtask appends its name to its parent's full name; a project with no customer
                // is put under CUSTOMER.
                Assert.Equal(new[] { "Hooli:App:Build  phase 1", "Hooli:App:Build  phase 1:QA", "CUSTOMER:Internal:Admin" }, entries.Select(e => e.Job.FullName));

                // GetJob matches the full name whatever its case and returns the stored job, whose
                // current full name keeps the stored casing.
                var existing = session.CustomerJobsService.GetJob("acme corp:website:design");
                Assert.Equal(QBObjectStatus.Exists, existing.Status);
                Assert.Equal("Acme Corp:Website:Design", Evtalix.QuickBooks.Services.Extensions.QBJobExtension.GetCurrentJobFullName(existing));

                // An unknown full name is split on the colons into a chain of New jobs: Backend
                // under App, under a New customer Hooli.
                var job = session.CustomerJobsService.GetJob("Hooli:App:Backend");
                Assert.Equal(QBObjectStatus.New, job.Status);
                Assert.Equal("Backend", job.Name);
                Assert.Equal("App", job.Parent.Name);
                Assert.Equal(QBObjectStatus.New, job.Customer.Status);
                Assert.Equal("Hooli", job.Customer.Name);
            }
        }

        [Fact]
        public void ComparersMatchNamesWhateverTheirCase()
        {
            // Both comparers treat names that differ only in case as equal, so Distinct keeps one
            // of each pair.
            Assert.Single(new IQBCustomer[] { new QBCustomer { Name = "Acme Corp" }, new QBCustomer { Name = "ACME CORP" } }
                .Distinct(new CustomerJobsService.CustomerComparer()));
            Assert.Single(new IQBEmployee[] { new QBEmployee { Name = "John Smith" }, new QBEmployee { Name = "john smith" } }
                .Distinct(new EmployeeService.EmployeeComparer()));
        }

        [Fact]
        public void RejectedRequestsEndAsErrorWithTheirMessage()
        {
            using (var session = QuickBooksTestData.NewSession())
            {
                var duplicate = new QBCustomer { Name = "Globex", FullName = "Globex" };
                // Globex is already in the list; Create does not throw but leaves Error and
                // QuickBooks' message on the object.
                session.CustomerJobsService.Create(duplicate);
                Assert.Equal(QBObjectStatus.Error, duplicate.Status);
                Assert.Equal("The name \"Globex\" of the list element is already in use.", duplicate.StatusReason);

                var john = session.EmployeeService.GetEmployee("John Smith");
                john.Email = "first@example.com";
                session.EmployeeService.Update(john);
                Assert.Equal(QBObjectStatus.Updated, john.Status);
                john.Email = "second@example.com";
                // The second Update of the same object, not read again after the first, is
                // rejected as out-of-date.
                session.EmployeeService.Update(john);
                Assert.Equal(QBObjectStatus.Error, john.Status);
                Assert.Contains("is out-of-date", john.StatusReason);
            }
        }
    }
}
