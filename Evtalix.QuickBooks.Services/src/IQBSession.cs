namespace Evtalix.QuickBooks.Services {
    using Evtalix.QuickBooks.Services.QBServices.Contracts;
    using QBFC12Lib;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Evtalix.QuickBooks.Services.Model;
    
    /// <summary>
    /// QuickBooks session object
    /// </summary>
    public interface IQBSession : IDisposable {
        
        /// <summary>
        /// true if connection is opened
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connection open; otherwise, <c>false</c>.
        /// </value>
        bool IsConnectionOpen { get; }
        
        /// <summary>
        /// true if Session is Opened
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is session open; otherwise, <c>false</c>.
        /// </value>
        bool IsSessionOpen { get; }
        
        /// <summary>
        /// Gets the employee service.
        /// </summary>
        /// <value>
        /// The employee service.
        /// </value>
        QBServices.IEmployeeService EmployeeService { get; }
        
        /// <summary>
        /// Gets the customer jobs service.
        /// </summary>
        /// <value>
        /// The customer jobs service.
        /// </value>
        QBServices.ICustomerJobsService CustomerJobsService { get; }
        
        /// <summary>
        /// Gets the items service.
        /// </summary>
        /// <value>
        /// The items service.
        /// </value>
        QBServices.IItemsService ItemsService { get; }
        
        /// <summary>
        /// Gets the time tracking service.
        /// </summary>
        /// <value>
        /// The time tracking service.
        /// </value>
        QBServices.ITimeTrackingService TimeTrackingService { get; }
        
        /// <summary>
        /// Gets the import service.
        /// </summary>
        /// <value>
        /// The import service.
        /// </value>
        QBServices.IImportService ImportService { get; }
        
        /// <summary>
        /// Gets the accounts service.
        /// </summary>
        /// <value>
        /// The accounts service.
        /// </value>
        QBServices.IAccountsService AccountsService { get; }
        
        /// <summary>
        /// Gets the mapping service.
        /// </summary>
        /// <value>
        /// The mapping service.
        /// </value>
        Mapping.IMappingService MappingService { get; }
        
        /// <summary>
        /// Gets the customer jobs.
        /// </summary>
        /// <value>
        /// The customer jobs.
        /// </value>
        System.Collections.Generic.IList<IQBCustomer> CustomerJobs { get; }
        
        /// <summary>
        /// Gets the customers.
        /// </summary>
        /// <value>
        /// The customers.
        /// </value>
        System.Collections.Generic.IList<IQBCustomer> Customers { get; }
        
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        System.Collections.Generic.IList<IQBItem> Items { get; }
        
        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <value>
        /// The employees.
        /// </value>
        System.Collections.Generic.IList<IQBEmployee> Employees { get; }
        
        /// <summary>
        /// Gets the accounts.
        /// </summary>
        /// <value>
        /// The accounts.
        /// </value>
        System.Collections.Generic.IList<IQBAccount> Accounts { get; }
        
        /// <summary>
        /// Opens the connection to the accounting application. IsConnectionOpen and the Connected
        /// stream report the result.
        /// </summary>
        void Connect();
        
        /// <summary>
        /// Closes the connection opened by Connect.
        /// </summary>
        void Disconnect();
        
        /// <summary>
        /// Opens a session on the company file. Settings supplies QBFile and SessionMode, and
        /// SessionOpened reports the result.
        /// </summary>
        void BeginSession();
        
        /// <summary>
        /// Ends the session opened by BeginSession.
        /// </summary>
        void EndSession();
        
        /// <summary>
        /// Refreshes the session's state. ReloadData is declared separately for reloading data.
        /// </summary>
        void Reload();
        
        /// <summary>
        /// Refreshes the cached lists this session exposes, such as Customers, Items, Employees and
        /// Accounts.
        /// </summary>
        void ReloadData();
        
        /// <summary>
        /// Publishes the connection state as true or false. Subscribers see changes rather than
        /// polling IsConnectionOpen.
        /// </summary>
        System.IObservable<bool> Connected { get; }
        
        /// <summary>
        /// Publishes whether a session is open, mirroring IsSessionOpen.
        /// </summary>
        System.IObservable<bool> SessionOpened { get; }
        
        /// <summary>
        /// Settings used for connecting and opening the session.
        /// </summary>
        IQBSettings Settings { get; }
        
        /// <summary>
        /// Gets the SDK version.
        /// </summary>
        /// <returns></returns>
        string GetSdkVersion();
        
        /// <summary>
        /// Gets the name of the company file.
        /// </summary>
        /// <returns></returns>
        string GetCompanyFileName();
        
        /// <summary>
        /// Returns a message set that callers fill with requests and then pass to DoRequest.
        /// </summary>
        IMsgSetRequest GetRequest();
        
        /// <summary>
        /// Executes the request immediately
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        IResponse DoRequest(ref IMsgSetRequest request);
    }
}
