using System;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Employee, and the base of vendors and other names. Its full name is its name.
    /// </summary>
    [Serializable]
    public class QBEmployee : QBObject, IQBEmployee
    {
        public QBEmployee()
        {
        }

        public string Name { get; set; }

        public override string FullName
        {
            get { return Name; }
            set { Name = value; }
        }

        public string FirstName { get; set; }

        public string Email { get; set; }

        public bool IsUsingTimeDataToCreatePaychecks { get; set; }

        public bool ClearEarnings { get; set; }

        public bool HasPayrollInfo { get; set; }

        public virtual string NameOfType
        {
            get { return "Employee"; }
        }
    }
}
