using System;
using System.IO;
using Evtalix.QuickBooks.Services;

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
}
