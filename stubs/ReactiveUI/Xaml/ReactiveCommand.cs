// Stand-in for ReactiveUI's ReactiveUI.Xaml.ReactiveCommand: an ICommand whose executions are an observable of their parameters.
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;

namespace ReactiveUI.Xaml
{
    /// <summary>
    /// Execute hands the parameter to every subscriber. CanExecute follows the latest value of the
    /// given stream (true until it sends one). A subscriber's exception goes to ThrownExceptions
    /// when that has observers, else to the caller of Execute.
    /// </summary>
    public class ReactiveCommand : ICommand, IObservable<object>
    {
        private readonly Subject<object> executions = new Subject<object>();
        private readonly Subject<Exception> thrownExceptions = new Subject<Exception>();
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private volatile bool canExecute = true;

        public ReactiveCommand() : this(null)
        {
        }

        public ReactiveCommand(IObservable<bool> canExecute)
        {
            canExecute?.Subscribe(b =>
            {
                this.canExecute = b;
                RaiseCanExecuteChanged();
            });
        }

        public event EventHandler CanExecuteChanged;

        public IObservable<Exception> ThrownExceptions
        {
            get { return thrownExceptions; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public void Execute(object parameter)
        {
            try
            {
                executions.OnNext(parameter);
            }
            catch (Exception e) when (thrownExceptions.HasObservers)
            {
                thrownExceptions.OnNext(e);
            }
        }

        public IDisposable Subscribe(IObserver<object> observer)
        {
            return executions.Subscribe(observer);
        }

        protected void ReportException(Exception e)
        {
            thrownExceptions.OnNext(e);
        }

        /// <summary>
        /// Raised on the context the command was made on (the UI thread in the app), inline when it
        /// had none.
        /// </summary>
        protected void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null) return;
            if (context == null || context == SynchronizationContext.Current) handler(this, EventArgs.Empty);
            else context.Post(_ => handler(this, EventArgs.Empty), null);
        }
    }
}
