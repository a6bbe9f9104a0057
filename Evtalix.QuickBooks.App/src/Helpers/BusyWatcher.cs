using System;
using System.Reactive.Disposables;
using System.Threading;
using Caliburn.Micro;

namespace Evtalix.QuickBooks.App.Helpers
{
    /// <summary>
    /// Busy while any ticket it handed out is still held.
    /// </summary>
    public class BusyWatcher : PropertyChangedBase
    {
        private int _tickets;

        public virtual bool IsBusy { get; private set; }

        public virtual IDisposable GetTicket()
        {
            Interlocked.Increment(ref _tickets);
            IsBusy = true;
            return Disposable.Create(() => IsBusy = Interlocked.Decrement(ref _tickets) > 0);
        }
    }
}
