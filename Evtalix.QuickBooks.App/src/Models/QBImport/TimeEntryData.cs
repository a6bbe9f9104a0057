/*
 * Holds one imported time entry as a plain settable record satisfying ITimeEntry; every member is
 * virtual, so subclasses or proxies can override any property.
 */
using NullGuard;
using System;
using Evtalix.QuickBooks.Services.QBServices.Contracts;

namespace Evtalix.QuickBooks.App.Models.QBImport
{
    public class TimeEntryData : ITimeEntry
    {
        public TimeEntryData()
        {
        }

        public virtual IUser User { get; set; }
        public virtual TimeSpan Duration { get; set; }
        public virtual DateTime EntryDate { get; set; }
        /// <summary>
        /// Marks Description as allowed to be null under NullGuard; no other member carries this
        /// mark.
        /// </summary>
        [AllowNull]
        public virtual string Description { get; set; }
        public virtual bool Billable { get; set; }
        public virtual ITask Task { get; set; }
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
    }
}
