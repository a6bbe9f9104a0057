/*
 * Maps the connection, display and import-filter settings between the Settings store and
 * ClientSettings objects. LoadSettings copies each stored value into a new ClientSettings.
 * SaveSettings copies the same fields into a fresh Settings, saves it, then reloads through
 * LoadSettings and publishes the result on Updated. Both methods list the same eleven fields, so a
 * setting added to one must be added to the other or it will not round-trip.
 */
using System;
using NullGuard;
using System.Reactive.Subjects;
using Evtalix.Framework;
using Evtalix.QuickBooks.Services;
using NLog;

namespace Evtalix.QuickBooks.App.Properties
{
    public class SettingsManager
        : ISettingsManager
    {
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.App.Properties.SettingsManager");

        /// <summary>
        /// Backed by a plain Subject, so only saves made after subscribing are delivered.
        /// </summary>
        public virtual IObservable<IClientSettings> Updated { get { return UpdatedSubject; } }

        public virtual IClientSettings LoadSettings()
        {
            Settings settings = new Settings();

            return new ClientSettings()
            {
                EasyProjectsRoot = settings.EasyProjectsRoot,
                UserName = settings.UserName,
                Password = settings.Password,
                IgnoreSslErrors = settings.IgnoreSslErrors,
                UseWindowsCredential = settings.UseWindowsCredential,
                Company = settings.Company,

                IsDisplayCompletedProjects = settings.IsDisplayCompletedProjects,
                IsDisplayOnlyMyProjects = settings.IsDisplayOnlyMyProjects,
                IsDisplayCompletedTasks = settings.IsDisplayCompletedTasks,

                IsDontImportTasksEndedAgo = settings.IsDontImportTasksEndedAgo,
                DontImportTasksEndedDaysAgo = settings.DontImportTasksEndedDaysAgo
            };
        }

        public virtual void SaveSettings(IClientSettings settings)
        {
            // A null argument throws before anything is written or published.
            if (settings == null) { throw new ArgumentNullException("settings"); }

            AnotarLogger.Trace("Method: 'Void SaveSettings(IClientSettings)'. Line: ~70. ");
            Settings set = new Settings()
            {
                EasyProjectsRoot = settings.EasyProjectsRoot,
                UserName = settings.UserName,
                Password = settings.Password,
                IgnoreSslErrors = settings.IgnoreSslErrors,
                UseWindowsCredential = settings.UseWindowsCredential,
                Company = settings.Company,

                IsDisplayOnlyMyProjects = settings.IsDisplayOnlyMyProjects,
                IsDisplayCompletedProjects = settings.IsDisplayCompletedProjects,
                IsDisplayCompletedTasks = settings.IsDisplayCompletedTasks,

                IsDontImportTasksEndedAgo = settings.IsDontImportTasksEndedAgo,
                DontImportTasksEndedDaysAgo = settings.DontImportTasksEndedDaysAgo
            };
            
            set.Save();

            // Reloading rather than forwarding the argument means subscribers get the values as
            // read back from Settings.
            UpdatedSubject.OnNext(LoadSettings());
        }

        /// <summary>
        /// Created once per manager; each SaveSettings call on this instance pushes into it.
        /// </summary>
        private readonly Subject<IClientSettings> UpdatedSubject =
            new Subject<IClientSettings>();
    }
}
