using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Evtalix.Framework.Ui.Navigation;

namespace Evtalix.Framework.Ui.ViewModels.Framework
{
    /// <summary>
    /// Conductor whose steps are reached by navigation events; it remembers the steps it leaves so
    /// GoBack can return to them while it is shown.
    /// </summary>
    public abstract class NavigableConductor : Conductor<IScreen>.Collection.OneActive
    {
        private readonly Stack<IScreen> _journal = new Stack<IScreen>();

        /// <summary>
        /// Returns to the step left last; false when there is none.
        /// </summary>
        public virtual bool GoBack()
        {
            if (_journal.Count == 0)
            {
                return false;
            }
            ActivateItem(_journal.Pop());
            return true;
        }

        protected void Navigate(NavigationEvent message)
        {
            var item = Items.FirstOrDefault(i => message.TargetType.IsInstanceOfType(i));
            if (item == null || item == ActiveItem)
            {
                return;
            }
            if (!message.DoNotJournal && ActiveItem != null)
            {
                _journal.Push(ActiveItem);
            }
            ActivateItem(item);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // A journal belongs to one visit of the conductor.
            _journal.Clear();
        }
    }

    /// <summary>
    /// Activates the step that each TEvent names.
    /// </summary>
    public abstract class NavigableConductor<TEvent> : NavigableConductor, IHandle<TEvent>
    {
        public virtual void Handle(TEvent message)
        {
            Navigate(message as NavigationEvent);
        }
    }
}
