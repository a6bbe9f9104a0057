using System;

namespace Evtalix.Framework.Ui.Navigation
{
    /// <summary>
    /// A message that leads a conductor to one of its steps. Unless DoNotJournal is set, the step
    /// it leaves is kept in the journal that GoToBack walks.
    /// </summary>
    public abstract class NavigationEvent
    {
        public virtual bool DoNotJournal { get; set; }

        /// <summary>
        /// The type of the step this event leads to.
        /// </summary>
        public abstract Type TargetType { get; }
    }

    public class NavigationEvent<T> : NavigationEvent
    {
        public override Type TargetType
        {
            get { return typeof(T); }
        }
    }
}
