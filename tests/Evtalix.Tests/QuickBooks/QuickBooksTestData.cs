using System;
using System.IO;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.QBServices.Contracts;

namespace Evtalix.Tests.QuickBooks
{
    /// <summary>
    /// A session on a fresh copy of the stand-in's sample company. The stand-in keeps each company
    /// for the process by its path, so every call gets a file of its own.
    /// </summary>
    public static class QuickBooksTestData
    {
        public static string NewCompanyFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "qb-company-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-company.xml"), path);
            return path;
        }

        public static QBSettings Settings(string companyFile)
        {
            return new QBSettings
            {
                AppName = "Evtalix tests",
                AppId = "tests",
                QBFile = companyFile,
                Timeout = TimeSpan.FromSeconds(30)
            };
        }

        public static QBSession NewSession()
        {
            return new QBSession(Settings(NewCompanyFile()));
        }
    }

    public class User : IUser
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }

    public class Customer : ICustomer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string AltPhone { get; set; }
        public string Fax { get; set; }
        public string Notes { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
    }

    public class Project : IProject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ICustomer Customer { get; set; }
        public string Description { get; set; }
    }

    public class Task : ITask
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IProject Project { get; set; }
        public ITask Parent { get; set; }
        public string Description { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class TimeEntry : ITimeEntry
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IUser User { get; set; }
        public TimeSpan Duration { get; set; }
        public DateTime EntryDate { get; set; }
        public string Description { get; set; }
        public bool Billable { get; set; }
        public ITask Task { get; set; }
    }
}
