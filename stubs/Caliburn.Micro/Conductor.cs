// Stand-in for Caliburn.Micro's Conductor<T>.Collection.OneActive: a screen holding items, one of them active.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Caliburn.Micro
{
    public static class Conductor<T> where T : class
    {
        public static class Collection
        {
            /// <summary>
            /// The active item is active exactly while the conductor is: activating another item
            /// deactivates the previous one first, and the conductor's own activation and
            /// deactivation are passed on to its active item.
            /// </summary>
            public class OneActive : Screen
            {
                private T activeItem;

                public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

                public T ActiveItem
                {
                    get { return activeItem; }
                    set { ActivateItem(value); }
                }

                public virtual void ActivateItem(T item)
                {
                    if (item == null) return;
                    if (ReferenceEquals(item, activeItem))
                    {
                        if (IsActive) (item as IActivate)?.Activate();
                        return;
                    }
                    ChangeActiveItem(item, false);
                }

                /// <summary>
                /// Deactivates the item; closing it also removes it from Items. The active item
                /// stays as it is: choosing another is left to the caller.
                /// </summary>
                public virtual void DeactivateItem(T item, bool close)
                {
                    if (item == null) return;
                    (item as IDeactivate)?.Deactivate(close);
                    if (close) Items.Remove(item);
                }

                protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
                {
                    (activeItem as IDeactivate)?.Deactivate(closePrevious);
                    if (newItem != null && !Items.Contains(newItem)) Items.Add(newItem);
                    if (IsActive) (newItem as IActivate)?.Activate();
                    activeItem = newItem;
                    NotifyOfPropertyChange("ActiveItem");
                }

                /// <summary>
                /// The neighbour of the item that was at lastIndex: the one before it, else the one
                /// after it, else none.
                /// </summary>
                protected virtual T DetermineNextItemToActivate(IList<T> list, int lastIndex)
                {
                    if (lastIndex > 0 && lastIndex - 1 < list.Count) return list[lastIndex - 1];
                    if (lastIndex >= 0 && lastIndex + 1 < list.Count) return list[lastIndex + 1];
                    return null;
                }

                protected override void OnActivate()
                {
                    (activeItem as IActivate)?.Activate();
                }

                protected override void OnDeactivate(bool close)
                {
                    (activeItem as IDeactivate)?.Deactivate(close);
                }
            }
        }
    }
}
