using System;

// Entities as the app will send them to the client's generic methods; resource names come from the type names.
namespace Evtalix.Tests.EasyProjects.Entities
{
    public class User
    {
        public int UserId { get; set; }
        public string Name { get; set; }
        public int RoleId { get; set; }
    }

    public class Customer
    {
        public int CustomerId { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
    }

    public class Task
    {
        public int TaskId { get; set; }
        public string Name { get; set; }
        public int ProjectId { get; set; }
        public int? ParentId { get; set; }
    }

    public class TimeEntry
    {
        public int TimeEntryId { get; set; }
        public int UserId { get; set; }
        public decimal Duration { get; set; }
        public DateTime EntryDate { get; set; }
    }

    public class Invoice
    {
    }
}
