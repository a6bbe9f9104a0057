namespace Evtalix.QuickBooks.Services.QBServices {
    using Evtalix.QuickBooks.Services.Model;
    using System.Collections.Generic;
    using QBFC12Lib;
    
    
    /// <summary>
    /// QuickBooks Customers/Jobs Service
    /// </summary>
    public interface ICustomerJobsService {
        
        /// <summary>
        /// Gets the customer jobs.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBCustomer> GetCustomerJobs();
        
        /// <summary>
        /// Gets the customers.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBCustomer> GetCustomers();
        
        /// <summary>
        /// Gets the count of customer jobs.
        /// </summary>
        /// <returns></returns>
        int GetCountOfCustomerJobs();
        
        /// <summary>
        /// Creates the specified customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        void Create(Model.IQBCustomer customer);
        
        /// <summary>
        /// Updates the specified customer.
        /// </summary>
        /// <param name="customer">The customer.</param>
        void Update(Model.IQBCustomer customer);
        
        /// <summary>
        /// Gets the or create customer.
        /// </summary>
        /// <param name="customerName">Name of the customer.</param>
        /// <returns></returns>
        Model.IQBCustomer GetOrCreateCustomer(string customerName);
        
        /// <summary>
        /// Gets the customer.
        /// </summary>
        /// <param name="customerName">Name of the customer.</param>
        /// <returns></returns>
        Model.IQBCustomer GetCustomer(string customerName);
        
        /// <summary>
        /// Gets the job.
        /// </summary>
        /// <param name="jobFullName">Full name of the customer job.</param>
        /// <returns></returns>
        Model.IQBJob GetJob(string jobFullName);
        
        /// <summary>
        /// Gets the or create job.
        /// </summary>
        /// <param name="jobFullName">Full name of the customer job.</param>
        /// <returns></returns>
        Model.IQBJob GetOrCreateJob(string jobFullName);
        
        /// <summary>
        /// Creates the job.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <returns></returns>
        Model.IQBJob CreateJob(Model.IQBJob job);
    }
}
