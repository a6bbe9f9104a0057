/*
 * Declares the navigation events for the time-entry steps. Each nested class closes
 * TimeEntryNavigationEvent<T> over one step view model type. Two of them carry data into their
 * step: GoToFinish holds a result list of QuickBooks objects, and GoToPreview holds five lists of
 * jobs, time trackings, items, customers and employees. Any of these lists may be null.
 */
using System.Collections.Generic;
using Evtalix.Framework.Ui.Navigation;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.App.ViewModels.TimeEntries;
using Evtalix.QuickBooks.Services.Model;
using NullGuard;

namespace Evtalix.QuickBooks.App.Navigation
{
    public class TimeEntryNavigationEvent<T> : NavigationEvent<T>, ITimeEntryNavigationEvent<T>
    {
    }


    /// <summary>
    /// The nested classes derive from the generic TimeEntryNavigationEvent&lt;T&gt;, not from this
    /// abstract class, so this type only groups them by name.
    /// </summary>
    public abstract class TimeEntryNavigationEvent : TimeEntryNavigationEvent<StepViewModelBase>
    {
        protected TimeEntryNavigationEvent()
        {
        }

        public class GoToFinish : TimeEntryNavigationEvent<FinishStepViewModel>
        {
            public GoToFinish([AllowNull] IList<IQBObject> result)
            {
                ObjectsResult = result;
            }

            [return: AllowNull]
            public virtual IList<IQBObject> ObjectsResult { get; set; }
        }

        public class GoToPreview : TimeEntryNavigationEvent<PreviewStepViewModel>
        {
            [return: AllowNull]
            public virtual IList<IQBJob> QBJobs { get; set; }
            [return: AllowNull]            
            public virtual IList<IQBTimeTracking> QbTimeTrackings { get; set; }
            [return: AllowNull]            
            public virtual IList<IQBItem> QBItemsServices { get; set; }
            [return: AllowNull]            
            public virtual IList<IQBCustomer> QbCustomers { get; set; }
            [return: AllowNull]            
            public virtual IList<IQBEmployee> QbEmployees { get; set; }

            /// <summary>
            /// The parameter order differs from the property order, so callers must pass time
            /// trackings, customers, employees, items, then jobs. Each list reference is stored as
            /// given, null included.
            /// </summary>
            public GoToPreview([AllowNull] IList<IQBTimeTracking> qbTimeTrackings, [AllowNull] IList<IQBCustomer> qbCustomers,
                               [AllowNull] IList<IQBEmployee> qbEmployees, [AllowNull] IList<IQBItem> qbItemsServices, [AllowNull] IList<IQBJob> qbJobs)
            {
                QBJobs = qbJobs;
                QbTimeTrackings = qbTimeTrackings;
                QBItemsServices = qbItemsServices;
                QbCustomers = qbCustomers;
                QbEmployees = qbEmployees;
            }
        }

        public class GoToEpConnection : TimeEntryNavigationEvent<EPConnectionViewModel>
        {
        }

        public class GoToQbConnection : TimeEntryNavigationEvent<QBConnectionViewModel>
        {
        }

        public class GoToEpTreeView : TimeEntryNavigationEvent<EPTreeViewStepViewModel>
        {
        }

        /// <summary>
        /// Targets the same view model as GoToEpConnection; the only difference is that
        /// DoNotJournal, from the base event, is set to true.
        /// </summary>
        public class GoToDefaultView : TimeEntryNavigationEvent<EPConnectionViewModel>
        {
            public GoToDefaultView()
            {
                DoNotJournal = true;
            }
        }
    }
}
