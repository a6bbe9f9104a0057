/*
 * Messages published on the event aggregator to move between screens and between wizard steps. The
 * member-less GoTo classes are the messages ShellViewModel handles to switch screens. The nested
 * classes are NavigationEvent subclasses: each one's type argument names the step view model it
 * leads to, and its marker interface tags which wizard it belongs to.
 */
using System.Collections.Generic;
using Evtalix.Framework.Ui.Navigation;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.App.ViewModels.Customers;
using Evtalix.QuickBooks.App.ViewModels.Users;
using Evtalix.QuickBooks.Services.Model;

namespace Evtalix.QuickBooks.App.Navigation
{
    /// <summary>Opens the dashboard.</summary>
    public class GoToDashboard
    {
    }

    /// <summary>Returns to the step, or the screen, shown before the current one.</summary>
    public class GoToBack
    {
    }

    /// <summary>Opens the time entries wizard.</summary>
    public class GoToTimeEntries
    {
    }

    /// <summary>Opens the customers wizard.</summary>
    public class GoToCustomers
    {
    }

    /// <summary>Opens the users wizard.</summary>
    public class GoToUsers
    {
    }

    /// <summary>
    /// These marker interfaces have no members. T is declared out, so a tag for a derived step type
    /// also counts as a tag for its base types.
    /// </summary>
    public interface ITimeEntryNavigationEvent<out T>
    {
    }

    public interface ICustomersNavigationEvent<out T>
    {
    }

    public interface IUsersNavigationEvent<out T>
    {
    }

    /// <summary>
    /// Joins the target type from NavigationEvent&lt;T&gt; with the customers tag, so a handler can
    /// select this wizard's events by interface.
    /// </summary>
    public class CustomersNavigationEvent<T> : NavigationEvent<T>, ICustomersNavigationEvent<T>
    {
    }

    /// <summary>
    /// The steps of the customers wizard.
    /// </summary>
    public static class CustomersNavigationEvent
    {
        /// <summary>
        /// The step type is written with its namespace because both the Customers and Users
        /// namespaces are imported here and each holds a FinishStepViewModel.
        /// </summary>
        public class GoToFinish : CustomersNavigationEvent<ViewModels.Customers.FinishStepViewModel>
        {
            /// <summary>
            /// The list is stored as passed, so the finish step sees the same objects the previous
            /// step produced.
            /// </summary>
            public GoToFinish(IList<IQBObject> result)
            {
                ObjectsResult = result;
            }

            public virtual IList<IQBObject> ObjectsResult { get; set; }
        }

        /// <summary>
        /// Both this event and GoToDefaultView lead to EPConnectionViewModel. They differ only in
        /// DoNotJournal.
        /// </summary>
        public class GoToEpConnection : CustomersNavigationEvent<EPConnectionViewModel>
        {
        }

        public class GoToQbConnection : CustomersNavigationEvent<QBConnectionViewModel>
        {
        }

        public class GoToEPCustomers : CustomersNavigationEvent<EPCustomersStepViewModel>
        {
        }

        /// <summary>
        /// Leads to the first step without a journal entry.
        /// </summary>
        public class GoToDefaultView : CustomersNavigationEvent<EPConnectionViewModel>
        {
            public GoToDefaultView()
            {
                // Set in the constructor, so every instance skips the journal unless a caller sets
                // it back to false.
                DoNotJournal = true;
            }
        }
    }

    public class UsersNavigationEvent<T> : NavigationEvent<T>, IUsersNavigationEvent<T>
    {
    }

    /// <summary>
    /// The steps of the users wizard.
    /// </summary>
    public static class UsersNavigationEvent
    {
        /// <summary>
        /// Qualified like the customers GoToFinish, because the Users namespace also has a
        /// FinishStepViewModel.
        /// </summary>
        public class GoToFinish : UsersNavigationEvent<ViewModels.Users.FinishStepViewModel>
        {
            public GoToFinish(IList<IQBObject> result)
            {
                ObjectsResult = result;
            }

            public virtual IList<IQBObject> ObjectsResult { get; set; }
        }

        public class GoToEpConnection : UsersNavigationEvent<EPConnectionViewModel>
        {
        }

        public class GoToQbConnection : UsersNavigationEvent<QBConnectionViewModel>
        {
        }

        public class GoToEPUsers : UsersNavigationEvent<EPUsersStepViewModel>
        {
        }

        /// <summary>
        /// Like the customers GoToDefaultView, this leads to the connection step and sets
        /// DoNotJournal, so the step left behind is not journaled.
        /// </summary>
        public class GoToDefaultView : UsersNavigationEvent<EPConnectionViewModel>
        {
            public GoToDefaultView()
            {
                DoNotJournal = true;
            }
        }
    }
}
