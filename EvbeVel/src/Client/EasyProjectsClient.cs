/*
 * Wraps a REST client for an EasyProjects server behind a connection gate and publishes the
 * connection state as an observable. The constructor builds a message handler and a
 * TimeZoneFixupClient from the settings. The async wrappers run CheckIfConnected first, and the
 * same check is handed to the inner client, so callers must get TryConnect to succeed before using
 * them. TryConnect probes with a throwaway client built from the same settings. When the server
 * answers 404 or 500 it falls back from rest/v1/ to rest.ashx/v1/ and requests the login page,
 * then calls SetAuthCookie on this client's handler; failures are turned into WebException and
 * leave IsConnected false.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using EvbeVel.Client.Http;
using EvbeVel.Client.Http.EntityClient;
using EvbeVel.Client.Sources;
using EvbeVel.Exceptions;
using EasyProjects.ClientModel.Entities;
using JetBrains.Annotations;
using NLog;

namespace EvbeVel.Client
{
    //NAMING CONVENTIONS FOR ESCAPE COLLISIONS
    //T forName for generic type T            //prevents collisions: entityType
    //typeName for Type of T                  //prevents collisions: entityTypeName
    //tName for entity resource name T        //prevents collisions: entityResourceName
    //id for entity Id T                      //prevents collisions: entityId
    //tCollection forName for collection of T //prevents collisions: entityList

    public class EasyProjectsClient: IEasyProjectsClient
    {
        public EasyProjectsClient([NotNull] EpClientSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");
            _tryConnectSyncObject = new object();
            _settings = settings;
            // Starts as false so subscribers to Connected see the offline state until TryConnect
            // succeeds.
            ConnectedSubject = new BehaviorSubject<bool>(false);
            _handler = new ClientHttpMessageHandler(settings);
            Client = new TimeZoneFixupClient(_handler, new EPResourceNameConvention()) { CheckIfConnected = CheckIfConnected };
            if (settings.EasyProjectsRoot == null)
                throw new ArgumentNullException("settings.EasyProjectsRoot");
            // IgnoreSslErrors is static, so each construction overwrites the value that the
            // certificate callback reads for every instance.
            IgnoreSslErrors = settings.IgnoreSslErrors;
            BaseAddress = settings.EasyProjectsRoot;
            ResourcePath = "rest/v1/";
            // The callback is attached to the process-wide ServicePointManager, not to this
            // client's handler.
            if (settings.EasyProjectsRoot.Scheme.ToLower() == "https")
                ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }

        private readonly EpClientSettings _settings;
        protected readonly TimeZoneFixupClient Client;
        private bool _disposed;
        private ClientHttpMessageHandler _handler;

        [NotNull]
        protected BehaviorSubject<bool> ConnectedSubject { get; set; }
        [NotNull]
        public IObservable<bool> Connected { get { return ConnectedSubject; } }
        private readonly object _tryConnectSyncObject;
        /// <summary>
        /// Backing field; the static TryConnect sets it directly on the probe client so
        /// CheckIfConnected passes without publishing to the probe's subject.
        /// </summary>
        private bool _isConnected;
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            private set
            {
                _isConnected = value;
                // Every assignment publishes, even an unchanged value, so a repeated failed
                // connect emits false again.
                ConnectedSubject.OnNext(value);
            }
        }

        public static bool IgnoreSslErrors { get; private set; }

        [NotNull]
        public Uri BaseAddress
        {
            get { return Client.BaseAddress; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                Client.BaseAddress = value;
            }
        }

        [NotNull]
        public string ResourcePath
        {
            get { return Client.ResourcePath; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                Client.ResourcePath = value;
            }
        }

        public TimeSpan Timeout
        {
            get { return Client.Timeout; }
            set { Client.Timeout = value; }
        }

        /// <summary>
        /// Returns true for any certificate while IgnoreSslErrors is set; otherwise accepts only a
        /// chain with no policy errors.
        /// </summary>
        private static bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            if (IgnoreSslErrors)
                return true;
            return policyErrors == SslPolicyErrors.None;
        }

        #region Manually stated methods
        [NotNull]
        public IHttpEntityQuery<T> Query<T>()
        {
            return Client.Query<T>();
        }
        [NotNull]
        public IObservable<T> GetAsync<T>()
        {
            // Observable.Start runs the check on a scheduler, so an offline client yields
            // OfflineClientException through OnError rather than throwing here; the empty id
            // addresses the resource itself.
            return Observable.Start(CheckIfConnected).SelectMany(unit => Client.GetAsync<T>(String.Empty));
        }
        [NotNull]
        public IObservable<T> GetAsync<T>(int id)
        {
            // The numeric id becomes the path segment, e.g. 42 is sent as "42".
            return Observable.Start(CheckIfConnected).SelectMany(unit => Client.GetAsync<T>(Convert.ToString(id)));
        }
        [NotNull]
        public IObservable<T> PostAsync<T>(T entity)
        {
            // Argument checks throw synchronously, before any observable is created.
            if (entity == null)
                throw new ArgumentNullException("entity");
            return Observable.Start(CheckIfConnected).SelectMany(unit => Client.PostAsync(entity));
        }
        [NotNull]
        public IObservable<Unit> PutAsync<T>(string id, T entity)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            if (entity == null)
                throw new ArgumentNullException("entity");
            return Observable.Start(CheckIfConnected).SelectMany(unit => Client.PutAsync(id, entity));
        }
        [NotNull]
        public IObservable<Unit> DeleteAsync<T>(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            return Observable.Start(CheckIfConnected).SelectMany(unit => Client.DeleteAsync<T>(id));
        }
        #endregion

        private void CheckIfConnected()
        {
            if (!IsConnected)
                throw new OfflineClientException();
        }

        public void TryConnect()
        {
            // Double-checked lock: the outer check skips locking once connected, and the inner one
            // stops a waiting thread from probing again after another thread succeeded.
            if (!IsConnected)
            {
                lock (_tryConnectSyncObject)
                {
                    if (!IsConnected)
                    {
                        try
                        {
                            TryConnect(this);
                            IsConnected = true;
                        }
                        catch (Exception)
                        {
                            // Publishes false, then rethrows the probe's exception unchanged.
                            IsConnected = false;
                            throw;
                        }
                    }
                }
            }
        }

        private static readonly Logger _logger = LogManager.GetLogger("EasyProjectsClient");
        /// <summary>
        /// Runs up to three probes: the current path, then a login-page request and retry, then a
        /// final retry. Only the first probe returns early on success.
        /// </summary>
        public static void TryConnect([NotNull] EasyProjectsClient client)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            _logger.Info("Method: 'Void TryConnect(EasyProjectsClient)'. Line: ~248. Connecting to EasyProjects...");
            // The probe shares the settings but has its own handler, so probing does not touch the
            // caller's state except through the explicit ResourcePath and SetAuthCookie calls.
            using (var probeClient = new EasyProjectsClient(client._settings))
            {
                probeClient._isConnected = true;
                try
                {
                    _logger.Debug("Trying connect to {0}", probeClient.BaseAddress.AbsoluteUri);
                    _logger.Trace("BaseAddress: {0}", probeClient.BaseAddress);
                    _logger.Trace("ResourcePath: {0}", probeClient.Client.ResourcePath);
                    TryConnectInternal(probeClient);
                    // The auth cookie is set on the caller's handler, not the probe's, because the
                    // probe is disposed on leaving the using block.
                    client._handler.SetAuthCookie();
                    return;
                }
                catch (ObjectNotFoundException ex)
                {
                    _logger.Debug("404: Trying rest.ashx.");
                    // Both clients switch paths, so the retries and later calls on the caller use
                    // rest.ashx/v1/.
                    client.ResourcePath = "rest.ashx/v1/";
                    probeClient.ResourcePath = "rest.ashx/v1/";
                    _logger.Trace("BaseAddress: {0}", probeClient.BaseAddress);
                    _logger.Trace("ResourcePath: {0}", probeClient.Client.ResourcePath);
                }
                catch (InternalServerErrorException ex)
                {
                    // The path stays unchanged; the next stage requests the login page before
                    // retrying.
                    _logger.Debug("500: Account warm required.");
                }
                try
                {
                    // Runs after either a 404 or a 500 in the first stage. Errors from this plain
                    // WebRequest are not caught here and leave the method as they are.
                    var request = WebRequest.CreateDefault(new Uri(probeClient.BaseAddress, "LoginPage.aspx"));
                    request.GetResponse().Close();
                    _logger.Debug("Account warmed");
                    TryConnectInternal(probeClient);
                    client._handler.SetAuthCookie();
                }
                catch (ObjectNotFoundException ex)
                {
                    _logger.Debug("404: Trying rest.ashx.");
                    client.ResourcePath = "rest.ashx/v1/";
                    probeClient.ResourcePath = "rest.ashx/v1/";
                    _logger.Trace("BaseAddress: {0}", probeClient.BaseAddress);
                    _logger.Trace("ResourcePath: {0}", probeClient.Client.ResourcePath);
                }
                catch (InternalServerErrorException ex)
                {
                    _logger.Debug("500: Trying rest.ashx.");
                    client.ResourcePath = "rest.ashx/v1/";
                    probeClient.ResourcePath = "rest.ashx/v1/";
                    _logger.Trace("BaseAddress: {0}", probeClient.BaseAddress);
                    _logger.Trace("ResourcePath: {0}", probeClient.Client.ResourcePath);
                }
                try
                {
                    // Final attempt, reached whatever the second stage did; 404 and 500 now become
                    // WebException with ConnectFailure and UnknownError.
                    TryConnectInternal(probeClient);
                    client._handler.SetAuthCookie();
                }
                catch (ObjectNotFoundException ex)
                {
                    throw new WebException(ex.Message, WebExceptionStatus.ConnectFailure);
                }
                catch (InternalServerErrorException ex)
                {
                    throw new WebException(ex.Message, WebExceptionStatus.UnknownError);
                }
            }
        }

        /// <summary>
        /// Raises WebException for most failures, but rethrows ObjectNotFoundException and
        /// InternalServerErrorException unchanged so the static TryConnect can switch paths or
        /// request the login page.
        /// </summary>
        private static void TryConnectInternal(EasyProjectsClient client)
        {
            try
            { 
                client._handler.SetAuthCookie();
                // The raw post is awaited with Wait, which wraps request failures in
                // AggregateException; these are unwrapped in the catch below.
                Task<HttpResponseMessage> task = client.Client.PostRawAsync(new TryConnect(), null);
                try
                { 
                    task.Wait();
                    if (task.Result.IsSuccessStatusCode)
                    {
                        // After a successful post, the current user's RoleID is compared with the
                        // role whose InternalRoleID is LimitedAccessUser; a match rejects the
                        // connection. If no such role exists, only a warning is logged and the
                        // user is accepted.
                        var user = client.GetAsync<CurrentUser>().Single();
                        var laRole =
                            client.Query<Role>()
                                .Where(r => r.InternalRoleID == (int)RoleInternalType.LimitedAccessUser)
                                .ToList()
                                .SingleOrDefault();
                        if (laRole == null) _logger.Warn("LA Role not found.");
                        if (laRole != null && user.RoleID == laRole.RoleID)
                        {
                            throw new WebException("Limited Access users are not allowed.", WebExceptionStatus.UnknownError);
                        }
                    }
                    else
                    {
                        throw new WebException(String.Format("Unknown error. {0}:({1})", task.Result.StatusCode, task.Result.ReasonPhrase), WebExceptionStatus.UnknownError);
                    }
                }
                catch (AggregateException ex)
                {
                    // Unwrapping order: an HttpRequestException's inner WebException, else its
                    // inner exception wrapped, else the HttpRequestException itself; then the
                    // first WebException; then the first inner exception.
                    if (ex.InnerExceptions.OfType<HttpRequestException>().Any())
                    {
                        var exception = ex.InnerExceptions.OfType<HttpRequestException>().First();

                        if (exception.InnerException is WebException)
                            throw exception.InnerException as WebException;
                        if (exception.InnerException != null)
                            throw new WebException(exception.InnerException.Message, exception.InnerException);
                        throw exception;
                    }
                    else if (ex.InnerExceptions.OfType<WebException>().Any())
                    {
                        throw ex.InnerExceptions.OfType<WebException>().First();
                    }
                    // Exceptions rethrown from this handler, such as ForbiddenException or
                    // ObjectNotFoundException, still reach the outer catch blocks and are mapped
                    // there.
                    throw ex.InnerExceptions.First();
                }
            }
            catch (TimeoutException)
            {
                throw new WebException("Connection timeout. Check internet", WebExceptionStatus.Timeout);
            }
            catch (TaskCanceledException)
            {
                throw new WebException("Connection is canceled. Check internet", WebExceptionStatus.Timeout);
            }
            catch (ForbiddenException)
            {
                throw new WebException("Connection forbidden. Incorrect username or password", WebExceptionStatus.UnknownError);
            }
            catch (InternalServerErrorException)
            {
                throw;
            }
            catch (HttpRequestException ex)
            {
                if (ex.InnerException is WebException)
                    throw ex.InnerException as WebException;
                if (ex.InnerException != null)
                    throw new WebException(ex.InnerException.Message, ex.InnerException);
                throw new WebException(ex.Message, WebExceptionStatus.UnknownError);
            }
            catch (ObjectNotFoundException) //Situation with wrong login or apikey on new clouds
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WebException(ex.Message, WebExceptionStatus.UnknownError);
            }
        }

        #region  IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the inner client; the finalizer path just marks the
        /// object disposed, and repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Client.Dispose();
                }
                _disposed = true;
            }
        }

        ~EasyProjectsClient()
        {
            Dispose(false);
        }
        #endregion
    }
}
