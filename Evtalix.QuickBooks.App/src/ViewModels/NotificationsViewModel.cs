using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Framework.Ui.Helpers.Command;

namespace Evtalix.QuickBooks.App.ViewModels
{
    /// <summary>
    /// The notifications of a wizard's steps; each change replaces the list, so a view can bind
    /// it from any thread.
    /// </summary>
    public class NotificationsViewModel : ViewModelBase
    {
        public NotificationsViewModel()
        {
            Notifications = new List<string>();
        }

        public virtual IList<string> Notifications { get; private set; }

        public virtual void Subscribe(Notificator notificator)
        {
            notificator.Messages.Subscribe(m => Notifications = Notifications.Concat(new[] { m }).ToList());
            notificator.Cleared.Subscribe(c => Clear());
        }

        public virtual void Clear()
        {
            Notifications = new List<string>();
        }
    }
}
