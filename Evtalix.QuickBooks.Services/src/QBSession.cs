/*
 * Wraps a QBFC12 QBSessionManager COM object so callers can open a QuickBooks connection and
 * session, build message-set requests and send them. The COM manager is created lazily with the
 * configured auth preferences. Connect, BeginSession, EndSession, CloseConnection and Disconnect
 * move it between states tracked in IsConnectionOpen and IsSessionOpen, which the Connected and
 * SessionOpened subjects publish. A caller gets a request from GetRequest, appends queries and
 * passes it to DoRequest, which begins a session as needed, sends the set and checks the first
 * status. Reload builds the domain services around this instance, and ReloadData gives them lazily
 * loaded lists; the highest supported SDK version is queried once and cached to version later
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Concurrency;
using System.Runtime.InteropServices;
using NLog;
using QBFC12Lib;
using Evtalix.QuickBooks.Services.Model;
using Evtalix.QuickBooks.Services.QBServices;
using Evtalix.QuickBooks.Services.SessionFramework;

using NullGuard;

namespace Evtalix.QuickBooks.Services
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Quick and dirty")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Yeah going to have to be")]
    [NullGuard(ValidationFlags.AllPublic)]
    public sealed class QBSession : IQBSession, IDisposable
    {
        #region Constants
        /// <summary>
        /// Static NLog logger named after the class's full name, shared by every instance.
        /// </summary>
        private static Logger AnotarLogger = LogManager.GetLogger(typeof(QBSession).FullName);
        #endregion

        #region Variables
        /// <summary>
        /// Set by Dispose(bool) on its first run, so Disconnect runs at most once however often
        /// Dispose is called.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Holds the last message-set response from doRequest. getResponseList, getResponseCount
        /// and getResponse read from it, so they only ever reflect the most recent request.
        /// </summary>
        private IMsgSetResponse _queryResponse = null;
        /// <summary>
        /// Backing field for SessionManager; null means no COM instance exists yet. Disconnect and
        /// the BeginSession failure handlers reset it so the next access builds a fresh instance.
        /// </summary>
        private QBSessionManager _sessionManager = null;
        /// <summary>
        /// These lazy lists are built by ReloadData; each loads through its service on first read
        /// and keeps that result until ReloadData replaces it.
        /// </summary>
        private Lazy<IList<IQBAccount>> _accounts;
        private Lazy<IList<IQBCustomer>> _customerJobs = null;
        private Lazy<IList<IQBCustomer>> _customers = null;
        private Lazy<IList<IQBEmployee>> _employees = null;
        private Lazy<IList<IQBItem>> _items = null;
        /// <summary>
        /// Cache behind SdkVersion, filled once by getBackendSdkVersion; neither Reload nor
        /// Disconnect clears it.
        /// </summary>
        private SDKVersion _sdkVersion = null;
        #endregion

        #region Properties
        public IQBSettings Settings { get; private set; }
        /// <summary>
        /// Set true only after OpenConnection2 returns within the timeout, and set false again by
        /// CloseConnection.
        /// </summary>
        public bool IsConnectionOpen { get; private set; }
        /// <summary>
        /// True from a successful BeginSession until EndSession; OpenConnection also forces it
        /// false because a new connection carries no session.
        /// </summary>
        public bool IsSessionOpen { get; private set; }
        #endregion

        #region Methods
        [SuppressMessage("Gendarme.Rules.BadPracticeRules", "AvoidUnsealedAttributeRule", Justification = "SDKVersion")]
        [SuppressMessage("Microsoft.BestPractices", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "SDKVersion")]
        public class SDKVersion
        {
            public short Major { get; set; }
            public short Minor { get; set; }
            public double Version { get; set; }
        }
        #endregion

        #region QBSession
        /// <summary>
        /// Creates the session wrapper with the specified settings
        /// </summary>
        /// <param name="settings"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Its being checked")]
        public QBSession(IQBSettings settings)
        {
            AnotarLogger.Trace("QB Session initializing");
            // Both subjects start at false and replay their latest value to each new subscriber,
            // so a late subscriber sees the current state at once.
            ConnectedSubject = new BehaviorSubject<bool>(false);
            SessionOpenedSubject = new BehaviorSubject<bool>(false);
            Settings = settings;

            // Reload cannot touch COM here: with no session, no open connection and no manager,
            // CloseConnection returns early, so only services and lazy lists are built.
            Reload();
        }

        /// <summary>Gets the session manager</summary>
        private QBSessionManager SessionManager
        {
            // The first access creates the COM object. OpenConnection, CloseConnection, EndSession
            // and GetCompanyFileName all go through here, so any of them may create it.
            get { return _sessionManager ?? (_sessionManager = GetQBSessionManagerInstance()); }
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Its being returned")]
        private QBSessionManager GetQBSessionManagerInstance()
        {
            try
            {
                AnotarLogger.Trace("Create instance of COM class QBFC12Lib.QBSessionManager");
                var result = new QBSessionManager();

                // Preferences are set on the new manager before it is returned, so they are in
                // place before OpenConnection2 is called.
                var authPref = result.QBAuthPreferences;
                authPref.PutPersonalDataPref(Settings.PersonalDataPref);
                authPref.PutUnattendedModePref(Settings.UnattendedModePref);

                return result;
            }
            catch (Exception ex)
            {
                // Logged, then rethrown unchanged with the original stack.
                AnotarLogger.ErrorException("Exception occurred in 'QBSessionManager GetQBSessionManagerInstance()'. ", ex);
                throw;
            }
        }

        /// <summary>Connected helper property</summary>
        private BehaviorSubject<bool> ConnectedSubject { get; set; }
        public IObservable<bool> Connected { get { return ConnectedSubject; } }

        /// <summary>Session open helper property</summary>
        private BehaviorSubject<bool> SessionOpenedSubject { get; set; }
        public IObservable<bool> SessionOpened { get { return SessionOpenedSubject; } }


        /// <summary>Open a connection to QB backend</summary>
        public void Connect()
        {
            try
            {
                // This early return matters because OpenConnection starts by closing; without it a
                // second Connect would drop the open connection and any session on it.
                if (IsConnectionOpen) { return; }
                AnotarLogger.Info("Connecting to QuickBooks");

                OpenConnection();

                AnotarLogger.Info("Connect to QuickBooks succeeded");
                // Publishes true here, since OpenConnection either sets IsConnectionOpen or throws
                // before reaching this line.
                ConnectedSubject.OnNext(IsConnectionOpen);
            }
            catch (Exception ex)
            {
                var error = "Connect error";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>Closes the currently open connection to the QB backend</summary>
        public void Disconnect()
        {
            // With no manager there is nothing to close, and returning here avoids creating a COM
            // instance just to close it.
            if (_sessionManager == null) return;

            try
            {
                AnotarLogger.Info("Disconnecting to QuickBooks");;
                CloseConnection();
                // Dropped after closing, so a later Connect or BeginSession creates a new COM
                // instance with its preferences set again.
                _sessionManager = null;
                AnotarLogger.Info("Disconnect from QuickBooks succeeded");
                // Publishes false, which CloseConnection has just set.
                ConnectedSubject.OnNext(IsConnectionOpen);
            }
            catch (Exception ex)
            {
                var error = "Disconnect error";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }
        #endregion

        #region QBSession Services

        /// <summary>
        /// Gets the Employee Service
        /// </summary>
        public IEmployeeService EmployeeService { get; private set; }

        /// <summary>
        /// Gets the Customer Service
        /// </summary>
        public ICustomerJobsService CustomerJobsService { get; private set; }

        /// <summary>
        /// Gets the Item Service
        /// </summary>
        public IItemsService ItemsService { get; private set; }

        /// <summary>
        /// Gets the Time Tracking Service
        /// </summary>
        public ITimeTrackingService TimeTrackingService { get; private set; }

        /// <summary>
        /// Gets the Import Service
        /// </summary>
        public IImportService ImportService { get; private set; }
        #endregion

        #region IQBSession Services

        /// <summary>
        /// Gets the accounts service
        /// </summary>
        public IAccountsService AccountsService { get; private set; }
        public Evtalix.QuickBooks.Services.Mapping.IMappingService MappingService { get; private set; }
        #endregion

        #region Common Data

        /// <summary>
        /// Gets the list of customer jobs in the session
        /// </summary>
        public IList<IQBCustomer> CustomerJobs
        {
            // The first read calls the service through the Lazy; later reads return the same list
            // until ReloadData runs.
            get { return _customerJobs.Value; }
        }

        /// <summary>
        /// Gets the list of employees in the session
        /// </summary>
        public IList<IQBEmployee> Employees
        {
            get { return _employees.Value; }
        }

        /// <summary>
        /// Gets the list of items in the session
        /// </summary>
        public IList<IQBItem> Items
        {
            get { return _items.Value; }
        }

        /// <summary>
        /// Gets the list of accounts in the session
        /// </summary>
        public IList<IQBAccount> Accounts
        {
            get { return _accounts.Value; }
        }

        /// <summary>
        /// Gets the list of customers in the session
        /// </summary>
        public IList<IQBCustomer> Customers
        {
            get { return _customers.Value; }
        }

        /// <summary>
        /// Get all the common data for the session
        /// </summary>
        public void ReloadData()
        {
            AnotarLogger.Debug("Initialize QB data");
            // Each Lazy uses the default thread-safe mode: the factory runs at most once, and if
            // it throws, the exception is cached and rethrown on later reads until ReloadData
            // swaps in new Lazy objects.
            _customerJobs = new Lazy<IList<IQBCustomer>>(() => CustomerJobsService.GetCustomerJobs());
            _customers = new Lazy<IList<IQBCustomer>>(() => CustomerJobsService.GetCustomers());
            _employees = new Lazy<IList<IQBEmployee>>(() => EmployeeService.GetAll());
            _items = new Lazy<IList<IQBItem>>(() => ItemsService.GetItems());
            _accounts = new Lazy<IList<IQBAccount>>(() => AccountsService.GetAccounts());
        }

        /// <summary>
        /// This method initializes all the services and the common data.
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "It is being done before it is used")]
        [SuppressMessage("Apoc.Contexts", "CallingMethodImplHasNoLifetimeContext", Justification = "Too much trouble.")]
        public void Reload()
        {
            // Ends any open session and closes the connection before the services are replaced.
            CloseConnection();

            AnotarLogger.Debug("Initialize QB Services");
            // Every service receives this session. ImportService also takes MappingService, so
            // MappingService must be assigned before it.
            CustomerJobsService = new CustomerJobsService(this);
            EmployeeService = new EmployeeService(this);
            ItemsService = new ItemsService(this);
            TimeTrackingService = new TimeTrackingService(this);
            MappingService = new Evtalix.QuickBooks.Services.Mapping.QBMappingService();
            ImportService = new ImportService(this, MappingService);
            AccountsService = new AccountsService(this);
            // The lambdas read the service properties when a list is first loaded, so they use
            // whichever services are current at that moment.
            ReloadData();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Call this method before you run any QBFC methods
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        private void OpenConnection()
        {
            try
            {
                // Closing first means every call drops any current session and connection, so a
                // connection is always opened from a closed state.
                CloseConnection();

                AnotarLogger.Debug("Open connection");
                // Observable.Start runs OpenConnection2 on a scheduler thread. If Settings.Timeout
                // passes first, Wait throws a TimeoutException, but the COM call itself is not
                // cancelled. Exceptions from the call are rethrown by Wait.
                Observable.Start(() => SessionManager.OpenConnection2(Settings.AppId, Settings.AppName, Settings.ConnectionType)).Timeout(Settings.Timeout).Wait();
                IsConnectionOpen = true;
                IsSessionOpen = false;
            }
            catch (Exception ex)
            {
                AnotarLogger.ErrorException("Exception occurred in 'Void OpenConnection()'. ", ex);
                throw;
            }
        }

        /// <summary>
        /// Call this before closing a QB session
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        private void CloseConnection()
        {
            try
            {
                // The session must end before the connection closes.
                EndSession();

                // Returns only when no connection is flagged and no manager exists; otherwise it
                // closes through SessionManager.
                if (!(IsConnectionOpen || _sessionManager != null)) return;

                AnotarLogger.Debug("Close connection");
                SessionManager.CloseConnection();
                IsConnectionOpen = false;
            }
            catch (Exception ex)
            {
                AnotarLogger.ErrorException("Exception occurred in 'Void CloseConnection()'. ", ex);
                throw;
            }
        }

        /// <summary>
        /// Call this method before you run any QBFC methods
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        public void BeginSession()
        {
            // Timing goes only to Debug output.
            var watch = Stopwatch.StartNew();

            Action beginSessionAction = null;
            // When a session is already open, only the timing runs. Otherwise the connection is
            // reopened on each call, because OpenConnection closes any existing one first.
            if (!IsSessionOpen)
            {
                // OpenConnection sits outside the try below, so its failures, including its
                // timeout, propagate as thrown: they are not wrapped in QBException and the
                // manager is not reset.
                OpenConnection();
                AnotarLogger.Debug("Begin session");

                try
                {
                    if (beginSessionAction == null) beginSessionAction = () => SessionManager.BeginSession(Settings.QBFile, Settings.SessionMode);

                    // Uses the same timeout pattern as OpenConnection; a timeout surfaces as
                    // TimeoutException from Wait.
                    Observable.Start(beginSessionAction).Timeout(Settings.Timeout).Wait();
                    // The assignment sets IsSessionOpen to true and passes that value to
                    // subscribers.
                    SessionOpenedSubject.OnNext(IsSessionOpen = true);
                }
                catch (COMException ex)
                {
                    // The connection opened above is closed on the manager that opened it, then
                    // dropping the manager makes the next SessionManager access create a new COM
                    // instance with the auth preferences set again. The same holds in the two
                    // handlers below.
                    CloseConnection();
                    _sessionManager = null;
                    var error = "BeginSession Error";
                    AnotarLogger.ErrorException("Exception occurred in 'Void BeginSession()'. " + error, ex);
                    // Two specific COM error codes get extra advice appended. Any other
                    // COMException is wrapped in QBException with only its message.
                    if (ex.ErrorCode == -2147220472)
                    {
                        throw new QBException(ex.Message + " Start the QuickBooks manually.");
                    }
                    if (ex.ErrorCode == -2147220435)
                    {
                        throw new QBException(ex.Message + " Start or restart the QuickBooks (QBW32.EXE) manually and try again.");
                    }
                    throw new QBException(ex.Message);
                }
                catch(TimeoutException ex)
                {
                    CloseConnection();
                    _sessionManager = null;
                    var error = "Timeout BeginSession Error";
                    AnotarLogger.ErrorException("Exception occurred in 'Void BeginSession()'. " + error, ex);
                    // A timed-out BeginSession reaches callers as a QBException carrying the
                    // timeout message plus restart advice.
                    throw new QBException(ex.Message + " Start or restart the QuickBooks (QBW32.EXE) manually and try again.");
                }
                catch (Exception ex)
                {
                    CloseConnection();
                    _sessionManager = null;
                    var error = "Unexpected BeginSession Error";
                    AnotarLogger.ErrorException("Exception occurred in 'Void BeginSession()'. " + error, ex);
                    // Any other failure is also wrapped in QBException, so callers of BeginSession
                    // only see QBException from the begin step itself.
                    throw new QBException(ex.Message + " Start or restart the QuickBooks (QBW32.EXE) manually and open your company file.");
                }
            }

            watch.Stop();
            Debug.WriteLine("QBSession.BeginSession " + watch.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// Call this after you perform QBFC operations
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        public void EndSession()
        {
            try
            {
                // Nothing to end unless a session is open, so the manager is neither created nor
                // asked to end a session it has not begun.
                if (!IsSessionOpen) return;

                AnotarLogger.Trace("End session");
                SessionManager.EndSession();
                SessionOpenedSubject.OnNext(IsSessionOpen = false);
            }
            catch (Exception ex)
            {
                AnotarLogger.ErrorException("Exception occurred in 'Void EndSession()'. ", ex);
                throw;
            }
        }
        #endregion

        #region Sdk

        /// <summary>
        /// Gets the supported version for the current QuickBooks session
        /// </summary>
        public SDKVersion SdkVersion
        {
            // The first read runs a host query round trip through getBackendSdkVersion; every
            // later read returns the cached object.
            get { return _sdkVersion ?? (_sdkVersion = getBackendSdkVersion()); }
        }

        /// <summary>
        /// Gets the supported version for the current QuickBooks session
        /// </summary>
        public string GetSdkVersion()
        {
            // Returns an empty string without querying when no connection is flagged. Otherwise
            // the first call may run the SDK lookup, which begins and ends a session.
            return IsConnectionOpen ? SdkVersion.Version.ToString(CultureInfo.InvariantCulture) : "";
        }

        /// <summary>
        /// Gets new creates the IMsgSetRequest with all the appropriate fields
        /// </summary>
        public IMsgSetRequest GetRequest()
        {
            // getMsgSetRequest begins a session and creates the set with the cached SDK version.
            var request = getMsgSetRequest();
            // roeContinue tells QuickBooks to keep processing later requests in the set when one
            // of them fails.
            request.Attributes.OnError = ENRqOnError.roeContinue;
            return request;
        }

        /// <summary>
        /// Performs the request and returns the response
        /// </summary>
        public IResponse DoRequest(ref IMsgSetRequest request)
        {
            try
            {
                // Connect does nothing when a connection is already flagged open; doRequest then
                // begins a session if needed.
                Connect();
                var response = doRequest(ref request);
                if (response == null) throw new Exception("Response is null. Check application logs.");

                // Only the first response is inspected. Status codes 0 and 1 pass and that
                // response is returned; any other code throws with its StatusMessage, which the
                // handler below logs and rethrows.
                var firstResponse = response.ResponseList.GetAt(0);
                if (firstResponse.StatusCode != 0 &&
                    firstResponse.StatusCode != 1) throw new Exception(firstResponse.StatusMessage);

                return firstResponse;
            }

            catch (Exception ex)
            {
                var error = string.Format("Exception occurred in 'IResponse DoRequest(IMsgSetRequest&)'.  request '{0}'", request);
                if (AnotarLogger.IsErrorEnabled) AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Needs to be more than 64 so -100 isn't errored")]
        private bool checkResponseStatus(ref IMsgSetRequest requestSet, ref IMsgSetResponse responseSet)
        {
            try
            {
                // Becomes true for any non-zero response whose severity is Error or is
                // unrecognized; Info and Warning only log.
                var bError = false;
                logResponseSet(ref responseSet, false);

                var responseList = responseSet.ResponseList;
                var responseCount = responseList.Count;

                 AnotarLogger.Debug("Number of responses in the set: " + responseCount);
                 for (var i = 0; i < responseCount; i++)
                {
                    var response = responseList.GetAt(i);
                    // A null entry aborts the scan with QBNoResponseException carrying its index;
                    // the handler below logs and rethrows it.
                    if (response == null)
                    {
                        AnotarLogger.Error("CheckResponseStatus Error: Unable to find Response Index " + i + " of " + responseCount);
                        AnotarLogger.Error("CheckResponseStatus Error: {0}", responseSet.ToXMLString());
                        throw new QBNoResponseException(i, "No response object was found for index: " + i);
                    }

                    // Status 0 entries are skipped without any logging.
                    if (response.StatusCode == 0)
                    {
                        continue;
                    }

                    // Comparing the upper-cased severity lets "Info", "info" and "INFO" all match.
                    if (response.StatusSeverity.ToUpper() == "INFO")
                    {
                        logResponseSet(ref responseSet, true);
                    }
                    else if (response.StatusSeverity.ToUpper() == "WARNING")
                    {
                        logRequestSet(ref requestSet, true);
                        logResponseSet(ref responseSet, true);
                        AnotarLogger.Warn("Warning detected for index: " + i + "\n\tCode: " + response.StatusCode + "\n\tMessage: " + response.StatusMessage);
                    }
                    else if (response.StatusSeverity.ToUpper() == "ERROR")
                    {
                        bError = true;
                        logRequestSet(ref requestSet, true);
                        logResponseSet(ref responseSet, true);
                        AnotarLogger.Error("Error detected for index: " + i + "\n\tCode: " + response.StatusCode + "\n\tMessage: " + response.StatusMessage + "\n");
                    }
                    else
                    {
                        bError = true;
                        logRequestSet(ref requestSet, true);
                        logResponseSet(ref responseSet, true);
                        AnotarLogger.Error("Unknown StatusSeverity, " + response.StatusSeverity + " for index: " + i + "\n\tCode: " + response.StatusCode + "\n\tMessage: " + response.StatusMessage);
                        AnotarLogger.Error("Unknown StatusSeverity, " + response.StatusSeverity + " for index: " + i);
                    }
                }

                // Neither doRequest nor getBackendSdkVersion uses this value, so non-zero statuses
                // reach their callers only through the log and DoRequest's own check of the first
                // response.
                return bError;
            }
            catch (Exception ex)
            {
                var error = string.Format("Exception occurred in 'Boolean checkResponseStatus(IMsgSetRequest&, IMsgSetResponse&)'.  requestSet '{0}' responseSet '{1}'", requestSet, responseSet);
                if (AnotarLogger.IsErrorEnabled) AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>
        /// Only reports a missing request set; a non-null set is not logged.
        /// </summary>
        private void logRequestSet(ref IMsgSetRequest requestSet, bool bSecondCall)
        {
            if (requestSet == null) AnotarLogger.Error("No IMsgSetRequest was provided");
        }

        /// <summary>
        /// Only reports a missing response set; a non-null set is not logged.
        /// </summary>
        private void logResponseSet(ref IMsgSetResponse responseSet, bool bSecondCall)
        {
            if (responseSet == null) AnotarLogger.Error("No IMsgSetResponse was provided");
        }

        public string GetCompanyFileName()
        {
            var watch = Stopwatch.StartNew();

            try
            {
                // Goes through SessionManager, so a COM instance is created if none exists; no
                // connection or session is opened here.
                var result = SessionManager.GetCurrentCompanyFileName();
                watch.Stop();
                Debug.WriteLine("QBSession.GetCompanyFileName " + watch.ElapsedMilliseconds + "ms");
                return result;
            }
            catch (Exception ex)
            {
                var error = "Exception occurred in 'String GetCompanyFileName()'. ";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the backend SDK version
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        [AllowNull]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Exception.#ctor(System.String)", Justification = "No localization required")]
        private SDKVersion getBackendSdkVersion()
        {
            var watch = Stopwatch.StartNew();
            try
            {
                // BeginSession also makes sure _sessionManager is set, which lets DoRequests below
                // use the field directly.
                BeginSession();

                // Version 1.0 is used so the host query can be built before the supported version
                // is known.
                var request = SessionManager.CreateMsgSetRequest(Settings.Edition.GetEditionString(), 1, 0);
                if (request == null) throw new Exception("Unable to create the Session's message set request object");
                request.AppendHostQueryRq();

                logRequestSet(ref request, false);
                var response = _sessionManager.DoRequests(request);
                logResponseSet(ref response, false);

                if (response.ResponseList == null || response.ResponseList.GetAt(0) == null)
                {
                    throw new Exception("Detected a null while trying to obtain the response object");
                }
                checkResponseStatus(ref request, ref response);

                var responseObject = response.ResponseList.GetAt(0);
                if (responseObject == null || responseObject.Detail == null)
                {
                    throw new Exception("Detected a null while attempting to obtain the IHostRet or its Detail");
                }

                var result = (IHostRet)responseObject.Detail;

                if (result == null)
                {
                    throw new Exception("Detected a problem trying to obtain the HostResponse object");
                }

                var qbXMLSupportedVersions = result.SupportedQBXMLVersionList;

                double sdk = 0;
                string sSdk = null;

                // Keeps the largest parsed value; for example, "12.0", "13.0" and "8.0" give 13.0.
                // An empty list leaves 0, so Major and Minor are both 0. Invariant parsing expects
                // "." as the separator whatever the locale, and a non-numeric entry throws a
                // FormatException.
                for (var j = 0; j <= (qbXMLSupportedVersions.Count - 1); j++)
                {
                    sSdk = qbXMLSupportedVersions.GetAt(j);
                    var iSdk = Convert.ToDouble(sSdk, CultureInfo.InvariantCulture);
                    if (iSdk > sdk) sdk = iSdk;
                }

                // Major is the whole part of the highest version and Minor is whatever digits
                // follow "0." in the leftover fraction, rounded to two places. For example, 12.5
                // gives Major 12, leftover 0.5, text "0.5", so Minor is 5; 13.1 gives leftover
                // 0.0999..., rounded 0.1, so Minor is 1. 13.0 gives leftover 0, text "0", so Minor
                // is 0.
                var version = new SDKVersion { Version = sdk, Major = (short)sdk, Minor = 0 };

                var v = sdk - version.Major;
                var s = Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
                version.Minor = s.Length > 1 ? Int16.Parse(s.Substring(2)) : (short)0;

                // Ends the session, including one a caller had already opened, since BeginSession
                // reuses an open session. A throw above skips this line and leaves the session
                // open.
                EndSession();

                watch.Stop();
                Debug.WriteLine("QBSession.getBackendSdkVersion " + watch.ElapsedMilliseconds + "ms");
                return version;
            }
            catch (Exception ex)
            {
                var error = "Exception occurred in 'SDKVersion getBackendSdkVersion()'. ";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a new request for this processing the request
        /// </summary>
        /// <returns>Processor's session request</returns>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        [AllowNull]
        private IMsgSetRequest getMsgSetRequest()
        {
            try
            {
                BeginSession();

                // Guards against BeginSession returning without an open session.
                if (!IsSessionOpen) throw new QBException("Unable to begin session");

                // SessionManager is read before the arguments. The first read of SdkVersion runs
                // getBackendSdkVersion, which ends the session before returning, so on that first
                // call the request is created with no session open; doRequest begins one again
                // before sending.
                var msgSetRequest = SessionManager.CreateMsgSetRequest(Settings.Edition.GetEditionString(), SdkVersion.Major, SdkVersion.Minor);
                if (msgSetRequest == null)
                {
                    throw new QBException("Unable to create a MessageSet");
                }

                return msgSetRequest;
            }
            catch(Exception ex)
            {
                var error = "Exception occurred in 'IMsgSetRequest getMsgSetRequest()'. ";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        [AllowNull]
        private IMsgSetResponse doRequest(ref IMsgSetRequest requestSet)
        {
            var watch = Stopwatch.StartNew();
            try
            {
                BeginSession();

                logRequestSet(ref requestSet, false);
                // Stored in _queryResponse so the getResponse helpers can read this response
                // later.
                _queryResponse = SessionManager.DoRequests(requestSet);
                // The status check logs problems, but its result is not used here, so the response
                // is returned even when some entries report errors.
                checkResponseStatus(ref requestSet, ref _queryResponse);

                var result = _queryResponse;
                watch.Stop();
                Debug.WriteLine("QBSession.doRequest " + watch.ElapsedMilliseconds + "ms");
                return result;
            }
            catch (Exception ex)
            {
                var error = string.Format("Exception occurred in 'IMsgSetResponse doRequest(IMsgSetRequest&)'.  requestSet '{0}'", requestSet);
                if (AnotarLogger.IsErrorEnabled) AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the response list based on the last query made
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        [AllowNull]
        private IResponseList getResponseList()
        {
            try
            {
                // Stays null until the first doRequest call.
                if (_queryResponse == null)
                {
                    throw new QBException("Null IMsgSetResponse detected!");
                }

                return _queryResponse.ResponseList;
            }
            catch (Exception ex)
            {
                var error = "Exception occurred in 'IResponseList getResponseList()'. ";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the number of response based on the last query made
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        private int getResponseCount()
        {
            try
            {
                return getResponseList().Count;
            }
            catch (Exception ex)
            {
                var error = "Exception occurred in 'Int32 getResponseCount()'. ";
                AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the iqbase object for the index specified
        /// </summary>
        /// <exception cref="QBException">Wrapper for all other possible exceptions that might occur in this method</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Array is being checked in if statement")]
        [AllowNull]
        private IQBBase getResponse(int index)
        {
            try
            {
                // Any index at or above the count of the last response throws.
                if (index >= getResponseCount())
                {
                    throw new Exception("You are requesting an object that does not exist: " + index);
                }


                // Checks the list and the chosen entry before reading Detail, so a null fails with
                // a clear message rather than a NullReferenceException.
                if (_queryResponse.ResponseList == null || _queryResponse.ResponseList.GetAt(index) == null)
                {
                    throw new Exception("Detected a problem trying to obtain the response object");
                }

                return getResponseList().GetAt(index).Detail;
            }
            catch (Exception ex)
            {
                var error = string.Format("Exception occurred in 'IQBBase getResponse(Int32)'.  index '{0}'", index);
                if (AnotarLogger.IsErrorEnabled) AnotarLogger.ErrorException(error, ex);
                throw;
            }
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            // Dispose(true) disconnects; SuppressFinalize then stops the finalizer from running
            // later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // Only an explicit Dispose reaches Disconnect. From the finalizer, disposing is
                // false and the COM manager is left alone.
                if (disposing)
                {
                    // Dispose managed resources
                    Disconnect();
                }
                _disposed = true;
            }
        }

        ~QBSession()
        {
            // The finalizer only sets the disposed flag through Dispose(false).
            Dispose(false);
        }
        #endregion
    }
}
