namespace Evtalix.QuickBooks.Services.QBServices {
    using Evtalix.QuickBooks.Services.Mapping;
    using Evtalix.QuickBooks.Services.Model;
    using Evtalix.QuickBooks.Services.QBServices.Contracts;
    using System.Collections.Generic;
 
    /// <summary>
    /// Turns time-tracking system entities into accounting models with GetTimeTracking,
    /// GetEmployees and GetCustomers, then writes them with Import. The Status of each result
    /// carries the outcome.
    /// </summary>
    public interface IImportService {
        
        /// <summary>
        /// Gets the time tracking.
        /// </summary>
        /// <param name="timeEntries">The time entries.</param>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBTimeTracking> GetTimeTracking(System.Collections.Generic.IEnumerable<ITimeEntry> timeEntries);
        
        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <param name="users">The users.</param>
        /// <param name="isUpdate">if set to <c>true</c> [is update].</param>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBEmployee> GetEmployees(System.Collections.Generic.IEnumerable<IUser> users, bool isUpdate);
        
        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <param name="users">The users.</param>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBEmployee> GetEmployees(System.Collections.Generic.IEnumerable<IUser> users);
        
        /// <summary>
        /// Gets the customers.
        /// </summary>
        /// <param name="customers">The customers.</param>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBCustomer> GetCustomers(System.Collections.Generic.IEnumerable<ICustomer> customers);
        
        /// <summary>
        /// Gets the customers.
        /// </summary>
        /// <param name="customers">The customers.</param>
        /// <param name="isUpdate">if set to <c>true</c> [is update].</param>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBCustomer> GetCustomers(System.Collections.Generic.IEnumerable<ICustomer> customers, bool isUpdate);
        
        /// <summary>
        /// Imports the specified time entries.
        /// </summary>
        /// <param name="timeEntries">The time entries.</param>
        void Import(System.Collections.Generic.IList<Model.IQBTimeTracking> timeEntries);
        
        /// <summary>
        /// Imports the specified employees.
        /// </summary>
        /// <param name="employees">The employees.</param>
        void Import(System.Collections.Generic.IList<Model.IQBEmployee> employees);
        
        /// <summary>
        /// Imports the specified customers.
        /// </summary>
        /// <param name="customers">The customers.</param>
        void Import(System.Collections.Generic.IList<Model.IQBCustomer> customers);
    }
}
