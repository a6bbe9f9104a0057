using System;
using System.Collections.Generic;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Job of a customer, possibly under a parent job. A customer job stands for the customer itself
    /// and is named by it.
    /// </summary>
    [Serializable]
    public class QBJob : QBObject, IQBJob
    {
        public QBJob()
        {
        }

        public QBJob(bool isCustomerJob)
        {
            IsCustomerJob = isCustomerJob;
        }

        public string Name { get; set; }

        public IQBJob Parent { get; set; }

        public IQBJob ChildJob { get; set; }

        public IQBCustomer Customer { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Description { get; set; }

        public bool IsCustomerJob { get; private set; }

        public override string CustomerName
        {
            get { return Customer != null ? Customer.Name : string.Empty; }
        }

        /// <summary>
        /// Name indented two spaces for each parent job.
        /// </summary>
        public string LeveledName
        {
            get
            {
                var level = 0;
                for (var parent = Parent; parent != null; parent = parent.Parent) level++;
                return new string(' ', level * 2) + Name;
            }
        }

        public int CompareTo(IQBJob other)
        {
            return Compare(this, other);
        }

        public int Compare(IQBJob x, IQBJob y)
        {
            return string.Compare(x == null ? null : x.FullName, y == null ? null : y.FullName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
