/*
 * Persists QuickBooks connection settings and time-entry import settings through the Settings
 * class, creating a fresh Settings instance in each method and calling Save to write. SaveSettings
 * writes the connection settings, reads them back with LoadQBSettings and pushes the result to
 * subscribers of Updated. Import settings are stored as strings and parsed back by
 * LoadAppSettings, which logs bad stored text instead of throwing.
 */
using System;
using NullGuard;
using System.Reactive.Subjects;
using System.Windows.Forms;
using Evtalix.Framework;
using Evtalix.QuickBooks.Services;
using NLog;

namespace Evtalix.QuickBooks.App.Properties
{
    public class QBSettingsManager
        : IQBSettingsManager, IQbAppSettingsManager
    {
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.App.Properties.QBSettingsManager");

        /// <summary>
        /// Subscribers receive only settings saved after they subscribe, since the plain Subject
        /// behind it replays nothing.
        /// </summary>
        public virtual IObservable<IQBClientSettings> Updated { get { return UpdatedSubject; } }

        public virtual void SaveSettings(IQBClientSettings settings)
        {
            if (settings == null) { throw new ArgumentNullException("settings"); }

            AnotarLogger.Trace("Method: 'Void SaveSettings(IQBClientSettings)'. Line: ~104. ");
            Settings set = new Settings()
            {
                QBFile = settings.QBFile,
                QBTimeout = settings.Timeout
            };
            
            set.Save();

            // Publishes the reloaded values rather than the caller's object, so subscribers see
            // what the Settings store now returns.
            UpdatedSubject.OnNext(LoadQBSettings());
        }

        public virtual IQBClientSettings LoadQBSettings()
        {
            Settings settings = new Settings();

            return new QBClientSettings()
            {
                QBFile = settings.QBFile,
                Timeout = settings.QBTimeout
            };
        }

        public virtual void SaveAppSettings(QBAppSettings settings)
        {
            try
            {
                // The null check sits inside the try, so a null argument is also logged at warn
                // level before it propagates.
                if (settings == null) { throw new ArgumentNullException("settings"); }

                AnotarLogger.Trace("Method: 'Void SaveAppSettings(QBAppSettings)'. Line: ~133. ");
                Settings set = new Settings
                {
                    TimeEntry_Import_DataRangeType = settings.TimeEntry_Import_DataRangeType.ToString(),
                    TimeEntry_Import_DataFrom = settings.TimeEntry_Import_DataFrom == null ? string.Empty : settings.TimeEntry_Import_DataFrom.Value.ToString("o"),
                    TimeEntry_Import_DataTo = settings.TimeEntry_Import_DataTo == null ? string.Empty : settings.TimeEntry_Import_DataTo.Value.ToString("o")
                };

                set.Save();
            }
            catch (Exception ex)
            {
                var message = string.Format("Exception occurred in 'Void SaveAppSettings(QBAppSettings)'.  settings '{0}'",
                    settings);

                if (AnotarLogger.IsWarnEnabled)
                {
                    AnotarLogger.WarnException(message, ex);
                }
                // Rethrows with the original stack trace after logging.
                throw;
            }
        }

        public virtual QBAppSettings LoadAppSettings()
        {
            Settings settings = new Settings();
            QBAppSettings appSettings = new QBAppSettings();

            try
            {
                // The dates are read only when a range type is stored; with an empty range type
                // none of the three fields is assigned.
                if (!string.IsNullOrEmpty(settings.TimeEntry_Import_DataRangeType))
                {
                    appSettings.TimeEntry_Import_DataRangeType = (DateRangeType)Enum.Parse(typeof(DateRangeType), settings.TimeEntry_Import_DataRangeType);

                    if (!string.IsNullOrEmpty(settings.TimeEntry_Import_DataFrom))
                    {
                        appSettings.TimeEntry_Import_DataFrom = DateTime.Parse(settings.TimeEntry_Import_DataFrom);
                    }

                    if (!string.IsNullOrEmpty(settings.TimeEntry_Import_DataTo))
                    {
                        appSettings.TimeEntry_Import_DataTo = DateTime.Parse(settings.TimeEntry_Import_DataTo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse failure is logged and swallowed, and fields assigned before it stay
                // set: a valid range type with an unparsable From string returns that range type
                // with From and To never assigned.
                AnotarLogger.WarnException("Method: 'QBAppSettings LoadAppSettings()'. Line: ~166. " + ex.Message, ex);
            }

            return appSettings;
        }

        private readonly Subject<IQBClientSettings> UpdatedSubject =
            new Subject<IQBClientSettings>();
    }
}
