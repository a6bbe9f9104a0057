/*
 * Reads QuickBooks time-tracking transactions into QBTimeTracking models, counts them, and adds
 * new ones. CreateTimeTracking builds a model with status New and hands it to Create. Create
 * connects the session and cancels entries whose employee lacks payroll info. Otherwise it fills a
 * TimeTrackingAdd request, sends it through DoRequestSafely, and turns Successfully into Created.
 * Read entries get employee and job objects built only from the full names in the response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Evtalix.QuickBooks.Services.Extensions;
using Evtalix.QuickBooks.Services.Model;
using NLog;
using QBFC12Lib;

namespace Evtalix.QuickBooks.Services.QBServices
{
    public class TimeTrackingService : QBService, ITimeTrackingService
    {
        /// <summary>
        /// Static NLog logger that receives debug traces of created entries.
        /// </summary>
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.Services.QBServices.TimeTrackingService");

        public TimeTrackingService(IQBSession session) : base(session)
        {
            if(session == null)
                throw new ArgumentNullException(nameof(session), "[NullGuard] session is null.");
        }

        /// <summary>
        /// Queries all time entries for the listed fields and maps them; an empty list comes back
        /// when the response holds no time-tracking list.
        /// </summary>
        public IList<IQBTimeTracking> GetTimeEntries()
        {
            var response = GetDataList<ITimeTrackingQuery>(new[] {
                "Duration", "IsBillable", "TimeCreated", "CustomerRef",
                "EntityRef", "Notes", "ExternalGUID", "ListID", "TimeCreated",
                "TimeModified"
            });
            return GetTimeEntriesFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBTimeTracking> Evtalix.QuickBooks.Services.QBServices.TimeTrackingService::GetTimeEntries()' is null.");
        }

        public int GetCountOfTimeEntries()
        {
            return GetDataCount<ITimeTrackingQuery>();
        }

        /// <summary>
        /// Rejects a null employee, job, item or description, then stamps TimeCreated with the
        /// local DateTime.Now, which Create sends as the transaction date. The same object is
        /// returned, and its status shows the outcome: Created, Canceled, or whatever
        /// DoRequestSafely left.
        /// </summary>
        public IQBTimeTracking CreateTimeTracking(IQBEmployee employee, IQBJob job, IQBItem itemService, TimeSpan duration, string description, bool isBillable)
        {
            if(employee == null)
                throw new ArgumentNullException(nameof(employee), "[NullGuard] employee is null.");
            if(job == null)
                throw new ArgumentNullException(nameof(job), "[NullGuard] job is null.");
            if(itemService == null)
                throw new ArgumentNullException(nameof(itemService), "[NullGuard] itemService is null.");
            if(description == null)
                throw new ArgumentNullException(nameof(description), "[NullGuard] description is null.");

            var timeTracking = new QBTimeTracking
            {
                Employee = employee,
                Duration = duration,
                Job = job,
                ItemService = itemService,
                Notes = description,
                IsBillable = isBillable,
                TimeCreated = DateTime.Now,
                Status = QBObjectStatus.New
            };
            Create(timeTracking);

            return timeTracking ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBTimeTracking Evtalix.QuickBooks.Services.QBServices.TimeTrackingService::CreateTimeTracking(Evtalix.QuickBooks.Services.Model.IQBEmployee,Evtalix.QuickBooks.Services.Model.IQBJob,Evtalix.QuickBooks.Services.Model.IQBItem,System.TimeSpan,System.String,System.Boolean)' is null.");
        }

        public void Create(IQBTimeTracking timeTracking)
        {
            // Times the call; the elapsed milliseconds go to Debug.WriteLine, which is compiled
            // only into builds that define DEBUG.
            var sw = Stopwatch.StartNew();
            if(timeTracking == null)
                throw new ArgumentNullException(nameof(timeTracking), "[NullGuard] timeTracking is null.");
            // Connect runs on every call before the status check, so it happens even when no
            // request follows.
            Session.Connect();

            AnotarLogger.Debug("Method: 'Void Create(IQBTimeTracking)'. Line: ~67. QB CreateTimeTracking {0}", new object[] { timeTracking.ToString() });
            // Only New or Undefined entries are sent; any other status skips the request entirely.
            if (timeTracking.Status == QBObjectStatus.New || timeTracking.Status == QBObjectStatus.Undefined)
            {
                // If the employee has no payroll info, the entry is marked Canceled with a reason
                // and nothing is sent.
                if(!timeTracking.Employee.HasPayrollInfo)
                {
                    timeTracking.Status = QBObjectStatus.Canceled;
                    timeTracking.StatusReason = "The PayrollInfo cannot be empty.";
                }
                else
                {
                    var request = Session.GetRequest();
                    var add = request.AppendTimeTrackingAddRq();
                    // Employee and job are referenced by full name rather than ListID; the job's
                    // full name comes from GetCurrentJobFullName.
                    add.EntityRef.FullName.SetValue(timeTracking.Employee.Name);
                    add.CustomerRef.FullName.SetValue(timeTracking.Job.GetCurrentJobFullName());
                    // The whole hours, then the Minutes and Seconds parts of the TimeSpan are
                    // sent, as shorts. For example, 2h 30m gives (2, 30, 0) and 1 day 1h gives
                    // (25, 0, 0). The last argument marks the duration as positive.
                    add.Duration.SetValue(Convert.ToInt16(Math.Truncate(timeTracking.Duration.TotalHours)), Convert.ToInt16(timeTracking.Duration.Minutes), Convert.ToInt16(timeTracking.Duration.Seconds), false);
                    // Blank or whitespace-only notes are left out of the request.
                    if(!string.IsNullOrWhiteSpace(timeTracking.Notes))
                        add.Notes.SetValue(timeTracking.Notes);
                    add.BillableStatus.SetValue((timeTracking.IsBillable) ? ENBillableStatus.bsBillable : ENBillableStatus.bsNotBillable);
                    // The transaction date is the entry's TimeCreated, which is the creation
                    // moment for entries built by CreateTimeTracking.
                    add.TxnDate.SetValue(timeTracking.TimeCreated);
                    // CreateTimeTracking never passes a null item, but Create can be called
                    // directly, so the item reference is optional here.
                    if(timeTracking.ItemService != null)
                        add.ItemServiceRef.FullName.SetValue(timeTracking.ItemService.FullName);

                    DoRequestSafely(timeTracking, request);
                    timeTracking.Status = (timeTracking.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Created : timeTracking.Status;
                }
            }
            sw.Stop();
            Debug.WriteLine("TimeTrackingService.Create " + sw.ElapsedMilliseconds + "ms");
        }

        /// <summary>
        /// Maps the response into QBTimeTracking objects marked Exists; a Detail that is not a
        /// time-tracking list gives an empty result.
        /// </summary>
        private IList<IQBTimeTracking> GetTimeEntriesFromResponse(IResponse response)
        {
            var result = new List<IQBTimeTracking>();

            var timeTrackingResultList = response.Detail as ITimeTrackingRetList;
            if(timeTrackingResultList != null)
                for(var i = 0; i < timeTrackingResultList.Count; i++)
                {
                    var timeTracking = new QBTimeTracking {
                        Status = QBObjectStatus.Exists
                    };
                    var ret = timeTrackingResultList.GetAt(i);

                    if (ret.Duration != null)
                    {
                        short h, m, s;
                        bool isNegative;
                        ret.Duration.GetValue(out h, out m, out s, out isNegative);
                        // Duration() takes the absolute value, so the stored span is never
                        // negative. For h=25, m=0, s=0 the span is one day and one hour.
                        timeTracking.Duration = new TimeSpan(h, m, s).Duration();
                    }
                    if(ret.IsBillable != null)
                        timeTracking.IsBillable = ret.IsBillable.GetValue();
                    // ParseJob, called on a fresh QBJob marked Exists, turns the customer full
                    // name into the job.
                    if(ret.CustomerRef != null && ret.CustomerRef.FullName != null)
                        timeTracking.Job = new QBJob {Status = QBObjectStatus.Exists}.ParseJob(ret.CustomerRef.FullName.GetValue());
                    // The employee is a new QBEmployee holding only the EntityRef name and status
                    // Exists, not the cached instance from the session.
                    if(ret.EntityRef != null && ret.EntityRef.FullName != null)
                        timeTracking.Employee = new QBEmployee { Status = QBObjectStatus.Exists, Name = ret.EntityRef.FullName.GetValue() };
                    if(ret.Notes != null)
                        timeTracking.Notes = ret.Notes.GetValue();
                    if(ret.ExternalGUID != null)
                        timeTracking.ExternalGuid = System.Guid.Parse(ret.ExternalGUID.GetValue());
                    if(ret.TimeCreated != null)
                        timeTracking.TimeCreated = ret.TimeCreated.GetValue();
                    if(ret.TimeModified != null)
                        timeTracking.TimeModified = ret.TimeModified.GetValue();
                    result.Add(timeTracking);
                }

            return result;
        }

        /// <summary>
        /// Only checks for null; time-tracking queries get no filter change.
        /// </summary>
        public override void SetListFilter<T>(ref T query)
        {
            if(query == null)
                throw new ArgumentNullException(nameof(query), "[NullGuard] query is null.");
        }
    }
}
