/*
 * Plain settable implementations of the import contracts. They let the app hand customers,
 * projects, tasks and users to the QuickBooks services. Projects and tasks refer to their owners
 * through the contract interfaces, so any implementation of ICustomer, IProject or ITask can be
 * linked in, not only these classes.
 */
using System;
using Evtalix.QuickBooks.Services.QBServices.Contracts;

namespace Evtalix.QuickBooks.App.Models.QBImport
{
    /// <summary>
    /// Plain holders for the customers, projects, tasks and users handed to the import.
    /// </summary>
    public class CustomerData : ICustomer
    {
        /// <summary>
        /// Id is a plain stored value here, not an alias for another key as it is in the Easy
        /// Projects entities.
        /// </summary>
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Email { get; set; }
        public virtual string Phone { get; set; }
        public virtual string AltPhone { get; set; }
        public virtual string Fax { get; set; }
        public virtual string Notes { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string Country { get; set; }
        public virtual string State { get; set; }
        public virtual string City { get; set; }
        public virtual string PostalCode { get; set; }
    }

    public class ProjectData : IProject
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        /// <summary>
        /// Holds the owning customer as an object, where the Easy Projects Project holds only a
        /// CustomerId number.
        /// </summary>
        public virtual ICustomer Customer { get; set; }
    }

    public class TaskData : ITask
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
        public virtual IProject Project { get; set; }
        /// <summary>
        /// Parent holds the parent task itself, not an id, so a chain of TaskData objects can be
        /// walked up through Parent.
        /// </summary>
        public virtual ITask Parent { get; set; }
    }

    public class UserData : IUser
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Email { get; set; }
    }
}
