namespace Evtalix.QuickBooks.Services.Model {
    
    /// <summary>
    /// Employee object in QuickBooks
    /// </summary>
    public interface IQBEmployee : IQBObject {
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        string Email { get; set; }

        /// <summary>
        /// Specifies whether the employee is using his or her time data to create paychecks.
        /// </summary>
        bool IsUsingTimeDataToCreatePaychecks { get; set; }

        /// <summary>
        /// Must be set to true before any of the employee's time data records will be exported.
        /// </summary>
        bool ClearEarnings { get; set; }

        /// <summary>
        /// Tells QuickBooks whether the employee has any payroll information to work with.
        /// </summary>
        bool HasPayrollInfo { get; set; }

        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        /// <value>
        /// The name of the type.
        /// </value>
        string NameOfType { get; }
    }
    
}
