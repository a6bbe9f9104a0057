using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using EasyProjectsStandIn;
using EvbeVel.Client;
using EvbeVel.Exceptions;
using Evtalix.Model;
using Evtalix.Tests.EasyProjects.Entities;
using Xunit;
using Task = Evtalix.Model.Task;

namespace Evtalix.Tests.EasyProjects
{
    /// <summary>Each test gets its own stand-in server, seeded from sample-data.xml, on a free port.</summary>
    public class EasyProjectsClientTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so this initializer starts one
        /// server per test; the write test deletes customer 1, which would otherwise change what
        /// later tests read.
        /// </summary>
        private readonly EasyProjectsServer _server =
            EasyProjectsServer.StartOnFreePort(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.xml"));

        public void Dispose()
        {
            _server.Dispose();
        }

        private EasyProjectsClient Client(string userName, string password, Uri root = null)
        {
            return new EasyProjectsClient(new EpClientSettings
            {
                EasyProjectsRoot = root ?? _server.Root,
                UserName = userName,
                Password = password
            });
        }

        private EasyProjectsClient Connected()
        {
            var client = Client("pmorgan", "pm-2024");
            client.TryConnect();
            return client;
        }

        [Fact]
        public void ConnectsWithGoodCredentials()
        {
            using (var client = Client("admin", "admin123"))
            {
                client.TryConnect();

                Assert.True(client.IsConnected);
                // Beside the flag, the Connected observable must produce a value for a subscriber
                // that arrives after connecting; FirstAsync().Wait() blocks until that first value
                // comes.
                Assert.True(client.Connected.FirstAsync().Wait());
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (var client = Client("admin", "wrong"))
            {
                // A refused login comes out as a WebException carrying the server's message, and
                // IsConnected stays false.
                var ex = Assert.Throws<WebException>(() => client.TryConnect());

                Assert.Contains("Incorrect username or password", ex.Message);
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void LimitedAccessUserIsRefused()
        {
            using (var client = Client("guest", "guest"))
            {
                // The refusal here rests on the account's access level, which the message reports,
                // and not on a wrong password.
                var ex = Assert.Throws<WebException>(() => client.TryConnect());

                Assert.Contains("Limited Access", ex.Message);
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void ServerThatIsNotRunningGivesWebException()
        {
            // Binding port 0 lets the OS pick a free port; stopping the listener at once leaves
            // nothing behind that port, so the connection attempt fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var client = Client("admin", "admin123", new Uri("http://127.0.0.1:" + port + "/")))
            {
                Assert.Throws<WebException>(() => client.TryConnect());
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void ReadsTheEntitiesTheFilterSelects()
        {
            using (var client = Connected())
            {
                var from = new DateTime(2024, 4, 8);
                var to = new DateTime(2024, 4, 12);

                var users = client.GetAsync<User>().ToList().Wait();
                var user = client.GetAsync<User>(3).Wait();
                // The date bounds are inclusive, 8 to 12 April, and user 3 is the Dana Lee read
                // above; the two entries selected must total 8 in Duration.
                var entries = client.Query<TimeEntry>().Where(t => t.EntryDate >= from && t.EntryDate <= to && t.UserId == 3).ToList();

                Assert.Equal(new[] { 1, 2, 3, 4 }, users.Select(u => u.UserId));
                Assert.Equal("Dana Lee", user.Name);
                Assert.Equal(new[] { "Payment form", "Shoot" }, entries.Select(t => t.Description));
                Assert.Equal(8m, entries.Sum(t => t.Duration));
            }
        }

        [Fact]
        public void WritesChangeWhatTheServerReturns()
        {
            using (var client = Connected())
            {
                // PostAsync returns the entity as the server stored it, with the new id 4 after
                // the three seeded customers; PutAsync and DeleteAsync take the id as a string.
                var posted = client.PostAsync(new Customer { Name = "Adventure Works", City = "Denver" }).Wait();
                client.PutAsync(posted.CustomerId.ToString(), new Customer { Name = "Adventure Works Inc", City = "Boulder" }).Wait();
                var put = client.GetAsync<Customer>(posted.CustomerId).Wait();
                client.DeleteAsync<Customer>("1").Wait();

                Assert.Equal(4, posted.CustomerId);
                Assert.Equal("Boulder", put.City);
                Assert.Equal(new[] { 2, 3, 4 }, client.GetAsync<Customer>().Select(c => c.CustomerId).ToList().Wait());
            }
        }

        [Fact]
        public void CallsBeforeConnectingEndInOfflineClientException()
        {
            using (var client = Client("admin", "admin123"))
            {
                // Both the observable read and the synchronous query enumeration must refuse with
                // OfflineClientException before TryConnect.
                Assert.Throws<OfflineClientException>(() => client.GetAsync<User>().Wait());
                Assert.Throws<OfflineClientException>(() => client.Query<User>().ToList());
            }
        }

        [Fact]
        public void QueryTurnsComparisonsIntoTheServersFilter()
        {
            using (var client = Connected())
            {
                var projectId = 1;

                // Query translates comparisons with null, a captured local on the left side,
                // chained Where calls and a Select after Where; a method call such as StartsWith
                // has no translation and throws NotSupportedException once ToList enumerates.
                var roots = client.Query<Task>().Where(t => t.ParentId == null).ToList();
                var subtasks = client.Query<Task>().Where(t => projectId == t.ProjectId).Where(t => t.ParentId != null).ToList();
                var names = client.Query<Task>().Where(t => t.TaskId > 5).Select(t => t.Name).ToList();

                Assert.Equal(new[] { 1, 4, 5, 6 }, roots.Select(t => t.TaskId));
                Assert.Equal(new[] { 2, 3 }, subtasks.Select(t => t.TaskId));
                Assert.Equal(new[] { "Catalogue", "Photos" }, names);
                Assert.Throws<NotSupportedException>(() => client.Query<Task>().Where(t => t.Name.StartsWith("C")).ToList());
            }
        }

        [Fact]
        public void MissingEntitiesAndResourcesEndInObjectNotFound()
        {
            using (var client = Connected())
            {
                // A missing id on get, put or delete, and a type the server has no resource for,
                // such as Invoice, all end in ObjectNotFoundException.
                Assert.Throws<ObjectNotFoundException>(() => client.GetAsync<User>(99).Wait());
                Assert.Throws<ObjectNotFoundException>(() => client.PutAsync("99", new User { Name = "Nobody" }).Wait());
                Assert.Throws<ObjectNotFoundException>(() => client.DeleteAsync<User>("99").Wait());
                Assert.Throws<ObjectNotFoundException>(() => client.GetAsync<Invoice>().ToList().Wait());
            }
        }
    }
}
