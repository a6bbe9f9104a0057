/*
 * Keeps at most one Easy Projects client and publishes whether it exists. Connect builds that
 * client from the stored settings. A settings update disposes it, and every read then fails until
 * Connect runs again. The four sources all read through the same connection, and each looks the
 * client up only when its observable is subscribed.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EvbeVel.Client;
using EvbeVel.Exceptions;
using Evtalix.Framework;
using Evtalix.Model;

namespace Evtalix.Services
{
    /// <summary>
    /// The app's connection to Easy Projects: one client, made from the stored settings on
    /// Connect, and the resources read through it. Saving new settings drops the client, so the
    /// next Connect uses them.
    /// </summary>
    public class EasyProjectsConnection
    {
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Starts at false and replays the latest value, so a late subscriber still learns the
        /// current state at once.
        /// </summary>
        private readonly BehaviorSubject<bool> _connected = new BehaviorSubject<bool>(false);
        /// <summary>
        /// Guards every creation and disposal of _client, so two Connect calls cannot build two
        /// clients.
        /// </summary>
        private readonly object _sync = new object();
        private EasyProjectsClient _client;

        public EasyProjectsConnection(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
            Users = new UsersSource(this);
            Projects = new ProjectsSource(this);
            Tasks = new TasksSource(this);
            Account = new AccountSource(this);
            // Any Updated notification drops the client, whatever settings it carries.
            _settingsManager.Updated.Subscribe(s => Disconnect());
        }

        public virtual IObservable<bool> Connected
        {
            get { return _connected; }
        }

        public virtual UsersSource Users { get; private set; }
        public virtual ProjectsSource Projects { get; private set; }
        public virtual TasksSource Tasks { get; private set; }
        public virtual AccountSource Account { get; private set; }

        public virtual void Connect()
        {
            lock (_sync)
            {
                // Once connected, further calls return here without publishing true again.
                if (_client != null)
                {
                    return;
                }
                // Settings are read on every Connect. new Uri throws UriFormatException on an
                // empty or relative address, and that exception leaves Connect before any client
                // exists.
                var settings = _settingsManager.LoadSettings();
                var client = new EasyProjectsClient(new EpClientSettings
                {
                    EasyProjectsRoot = new Uri(settings.EasyProjectsRoot),
                    IgnoreSslErrors = settings.IgnoreSslErrors,
                    UserName = settings.UserName,
                    Password = settings.Password
                });
                // When TryConnect fails, the half-made client is disposed and the error rethrown.
                // _client stays null and nothing is published, so a later Connect tries again.
                try
                {
                    client.TryConnect();
                }
                catch
                {
                    client.Dispose();
                    throw;
                }
                _client = client;
            }
            // Published after the lock is released, so subscribers reacting to it do not run while
            // _sync is held.
            _connected.OnNext(true);
        }

        private void Disconnect()
        {
            lock (_sync)
            {
                if (_client == null)
                {
                    return;
                }
                // The client is disposed before the field is cleared. A Source call that already
                // got the client may still be using it.
                _client.Dispose();
                _client = null;
            }
            _connected.OnNext(false);
        }

        private EasyProjectsClient Client
        {
            get
            {
                // The field is read once into a local, so a Disconnect between the check and the
                // return cannot make this return null.
                var client = _client;
                if (client == null)
                {
                    throw new OfflineClientException();
                }
                return client;
            }
        }

        /// <summary>
        /// Reads resources through the connection's client; before Connect, that is an
        /// OfflineClientException.
        /// </summary>
        public abstract class Source
        {
            private readonly EasyProjectsConnection _connection;

            internal Source(EasyProjectsConnection connection)
            {
                _connection = connection;
            }

            protected IObservable<T> Get<T>()
            {
                // Defer looks the client up at subscribe time, not when Get is called. An
                // observable built before Connect works if it is subscribed after Connect. Without
                // a client, Defer delivers the OfflineClientException as OnError.
                return Observable.Defer(() => _connection.Client.GetAsync<T>());
            }

            /// <summary>
            /// Lets subclasses use client calls beyond GetAsync, such as the Query in GetTimeLogs.
            /// </summary>
            protected EasyProjectsClient Client
            {
                get { return _connection.Client; }
            }
        }

        public class UsersSource : Source
        {
            internal UsersSource(EasyProjectsConnection connection) : base(connection)
            {
            }

            public virtual IObservable<User> All()
            {
                return Get<User>();
            }

            public virtual IObservable<Role> GetRoles()
            {
                return Get<Role>();
            }

            public virtual IObservable<Customer> GetCustomers()
            {
                return Get<Customer>();
            }
        }

        public class ProjectsSource : Source
        {
            internal ProjectsSource(EasyProjectsConnection connection) : base(connection)
            {
            }

            public virtual IObservable<Project> All()
            {
                return Get<Project>();
            }
        }

        public class TasksSource : Source
        {
            internal TasksSource(EasyProjectsConnection connection) : base(connection)
            {
            }

            public virtual IObservable<Task> All()
            {
                return Get<Task>();
            }

            /// <summary>
            /// The time entries from one moment to another, both included.
            /// </summary>
            public virtual IObservable<TimeEntry> GetTimeLogs(DateTime from, DateTime to)
            {
                // ToList runs the query in full when the observable is subscribed, and
                // ToObservable then emits the entries one by one. With from equal to to, only
                // entries stamped at exactly that moment pass the filter.
                return Observable.Defer(() => Client.Query<TimeEntry>()
                    .Where(t => t.EntryDate >= from && t.EntryDate <= to).ToList().ToObservable());
            }
        }

        public class AccountSource : Source
        {
            internal AccountSource(EasyProjectsConnection connection) : base(connection)
            {
            }

            public virtual IObservable<AccountInfo> GetAccountInfo()
            {
                return Get<AccountInfo>();
            }
        }
    }
}
