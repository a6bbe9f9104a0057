/*
 * The app's stored time-entry import range, the contract for loading and saving it, and the
 * settings object handed to the QuickBooks client. These classes only hold values; any storage
 * sits behind IQbAppSettingsManager.
 */
using System;
using System.ComponentModel;
using Evtalix.Framework;
using Evtalix.QuickBooks.Services;

namespace Evtalix.QuickBooks.App.Properties
{
    /// <summary>
    /// The app's own stored choices: the date range of the last time entry import.
    /// </summary>
    public class QBAppSettings
    {
        /// <summary>
        /// All three are nullable, so a range that was never stored stays null rather than taking a
        /// default value.
        /// </summary>
        public virtual DateRangeType? TimeEntry_Import_DataRangeType { get; set; }
        public virtual DateTime? TimeEntry_Import_DataFrom { get; set; }
        public virtual DateTime? TimeEntry_Import_DataTo { get; set; }
    }

    public interface IQbAppSettingsManager
    {
        QBAppSettings LoadAppSettings();
        void SaveAppSettings(QBAppSettings settings);
    }

    /// <summary>
    /// QuickBooks client settings, a file and a timeout, held in plain auto properties.
    /// </summary>
    public class QBClientSettings : IQBClientSettings
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string QBFile { get; set; }
        public virtual TimeSpan Timeout { get; set; }
    }
}
