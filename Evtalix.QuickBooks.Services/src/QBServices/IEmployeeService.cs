namespace Evtalix.QuickBooks.Services.QBServices {
    using Evtalix.QuickBooks.Services.Model;
    using System.Collections.Generic;
    using QBFC12Lib;
    
    
    /// <summary>
    /// QuickBooks Employee service
    /// </summary>
    public interface IEmployeeService {
        
        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<Model.IQBEmployee> GetAll();
        
        /// <summary>
        /// Gets the count of employees.
        /// </summary>
        /// <returns></returns>
        int GetCountOfEmployees();
        
        /// <summary>
        /// Gets the count of vendors.
        /// </summary>
        /// <returns></returns>
        int GetCountOfVendors();
        
        /// <summary>
        /// Gets the count of other names.
        /// </summary>
        /// <returns></returns>
        int GetCountOfOtherNames();

        /// <summary>
        /// Gets the employee.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        Model.IQBEmployee GetEmployee(string name);
        
        /// <summary>
        /// Creates the specified employee.
        /// </summary>
        /// <param name="employee">The employee.</param>
        void Create(Model.IQBEmployee employee);

        /// <summary>
        /// Updates the specified employee.
        /// </summary>
        /// <param name="employee">The employee.</param>
        void Update(Model.IQBEmployee employee);
        
        /// <summary>
        /// Gets the or create employee.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        Model.IQBEmployee GetOrCreateEmployee(string name);
    }
}
