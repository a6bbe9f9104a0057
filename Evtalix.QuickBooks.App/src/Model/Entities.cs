/*
 * Plain classes whose virtual auto properties take the values read from Easy Projects. User,
 * Customer and Task also have an Id property that reads and writes their own key property, so code
 * can use either name and see one value.
 */
using System;
using System.Xml.Serialization;

namespace Evtalix.Model
{
    // The Easy Projects entities the app reads. The client names each resource after its type
    // (User → Users) and reads its elements by property name; Id is the same value as the
    // entity's own key and is not sent.

    public class User
    {
        /// <summary>
        /// XmlIgnore keeps the XML serializer from binding an Id element, so only UserId carries
        /// the value. Setting Id writes UserId.
        /// </summary>
        [XmlIgnore]
        public virtual int Id { get { return UserId; } set { UserId = value; } }
        public virtual int UserId { get; set; }
        public virtual string Name { get; set; }
        public virtual string EMail { get; set; }
        public virtual int RoleId { get; set; }
    }

    public class Role
    {
        public virtual int RoleId { get; set; }
        public virtual string Name { get; set; }
    }

    public class Customer
    {
        /// <summary>
        /// Setting Id writes CustomerId, so the two can never differ.
        /// </summary>
        [XmlIgnore]
        public virtual int Id { get { return CustomerId; } set { CustomerId = value; } }
        public virtual int CustomerId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Phone1 { get; set; }
        public virtual string Phone2 { get; set; }
        public virtual string Fax { get; set; }
        public virtual string PostalCode { get; set; }
        public virtual string Address1 { get; set; }
        public virtual string Address2 { get; set; }
        public virtual string Country { get; set; }
        public virtual string City { get; set; }
        public virtual string State { get; set; }
        public virtual string Description { get; set; }
    }

    public class Project
    {
        public virtual int ProjectId { get; set; }
        public virtual int CustomerId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
    }

    public class Task
    {
        /// <summary>
        /// Setting Id writes TaskId, so the two can never differ.
        /// </summary>
        [XmlIgnore]
        public virtual int Id { get { return TaskId; } set { TaskId = value; } }
        public virtual int TaskId { get; set; }
        public virtual int ProjectId { get; set; }
        /// <summary>
        /// Nullable, so a task read without this element keeps null rather than zero.
        /// </summary>
        public virtual int? ParentId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        /// <summary>
        /// Both dates are nullable, so a missing value stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
    }

    public class TimeEntry
    {
        public virtual int TaskId { get; set; }
        public virtual int UserId { get; set; }
        public virtual bool Billable { get; set; }

        /// <summary>
        /// Hours.
        /// </summary>
        public virtual decimal Duration { get; set; }
        /// <summary>
        /// TasksSource.GetTimeLogs filters on this value, keeping entries from its start moment
        /// through its end moment, both ends included.
        /// </summary>
        public virtual DateTime EntryDate { get; set; }
        public virtual string Description { get; set; }
    }

    public class AccountInfo
    {
        /// <summary>
        /// Read through AccountSource.GetAccountInfo.
        /// </summary>
        public virtual int MaxUsersCount { get; set; }
    }
}
