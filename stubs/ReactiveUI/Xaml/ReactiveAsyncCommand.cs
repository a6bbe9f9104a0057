// Stand-in for ReactiveUI's ReactiveUI.Xaml.ReactiveAsyncCommand: a ReactiveCommand whose registered actions run on the task pool.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ReactiveUI.Xaml
{
    /// <summary>
    /// CanExecute is false while a registered action runs; an action's exception is sent on
    /// ThrownExceptions.
    /// </summary>
    public class ReactiveAsyncCommand : ReactiveCommand
    {
        private int running;

        public ReactiveAsyncCommand() : this(null)
        {
        }

        public ReactiveAsyncCommand(IObservable<bool> canExecute) : base(canExecute)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return Volatile.Read(ref running) == 0 && base.CanExecute(parameter);
        }

        public void RegisterAsyncAction(Action<object> action)
        {
            this.Subscribe(parameter =>
            {
                Interlocked.Increment(ref running);
                RaiseCanExecuteChanged();
                Task.Run(() =>
                {
                    try
                    {
                        action(parameter);
                    }
                    catch (Exception e)
                    {
                        ReportException(e);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref running);
                        RaiseCanExecuteChanged();
                    }
                });
            });
        }
    }
}
