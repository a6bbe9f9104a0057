using System;

namespace Evtalix.Framework
{
    /// <summary>
    /// How to reach the Easy Projects service, and which of its data to show.
    /// </summary>
    public interface IClientSettings
    {
        string EasyProjectsRoot { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        bool IgnoreSslErrors { get; set; }
        bool UseWindowsCredential { get; set; }
        string Company { get; set; }
        bool IsDisplayCompletedProjects { get; set; }
        bool IsDisplayOnlyMyProjects { get; set; }
        bool IsDisplayCompletedTasks { get; set; }
        bool IsDontImportTasksEndedAgo { get; set; }
        int DontImportTasksEndedDaysAgo { get; set; }
    }

    public class ClientSettings : IClientSettings
    {
        public virtual string EasyProjectsRoot { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual bool IgnoreSslErrors { get; set; }
        public virtual bool UseWindowsCredential { get; set; }
        public virtual string Company { get; set; }
        public virtual bool IsDisplayCompletedProjects { get; set; }
        public virtual bool IsDisplayOnlyMyProjects { get; set; }
        public virtual bool IsDisplayCompletedTasks { get; set; }
        public virtual bool IsDontImportTasksEndedAgo { get; set; }
        public virtual int DontImportTasksEndedDaysAgo { get; set; }
    }

    public interface ISettingsManager
    {
        IClientSettings LoadSettings();
        void SaveSettings(IClientSettings settings);

        /// <summary>
        /// What is stored after each save.
        /// </summary>
        IObservable<IClientSettings> Updated { get; }
    }

    public enum DateRangeType
    {
        CurrentWeek,
        Custom
    }

    public static class DateTimeUtility
    {
        /// <summary>
        /// The first day of the range: Monday of this week, or the given date for a custom range.
        /// </summary>
        public static DateTime GetDateRangeFrom(DateRangeType rangeType, DateTime? from)
        {
            if (rangeType == DateRangeType.Custom)
            {
                return from.Value.Date;
            }
            var today = DateTime.Today;
            return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// The last moment of the range: the end of Sunday of this week, or of the given date for a
        /// custom range.
        /// </summary>
        public static DateTime GetDateRangeTo(DateRangeType rangeType, DateTime? to)
        {
            var lastDay = rangeType == DateRangeType.Custom ? to.Value.Date : GetDateRangeFrom(rangeType, null).AddDays(6);
            return lastDay.AddDays(1).AddTicks(-1);
        }
    }
}
