// Stand-in for Caliburn.Micro's event aggregator: IHandle<T>, IEventAggregator and EventAggregator.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Publish(object message);
    }

    /// <summary>
    /// Holds its subscribers and hands each published message, on the UI thread (the thread that
    /// created the aggregator, waiting for it from any other), to every IHandle&lt;T&gt; of every
    /// subscriber whose T the message is (variant generic interfaces included). A handler's
    /// exception reaches the publisher.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<object> subscribers = new List<object>();
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public virtual void Subscribe(object subscriber)
        {
            lock (subscribers)
            {
                if (!subscribers.Any(s => ReferenceEquals(s, subscriber))) subscribers.Add(subscriber);
            }
        }

        public virtual void Publish(object message)
        {
            if (!dispatcher.CheckAccess())
            {
                ExceptionDispatchInfo error = null;
                using (var done = new System.Threading.ManualResetEvent(false))
                {
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        try
                        {
                            Publish(message);
                        }
                        catch (System.Exception e)
                        {
                            error = ExceptionDispatchInfo.Capture(e);
                        }
                        done.Set();
                    }));
                    done.WaitOne();
                }
                error?.Throw();
                return;
            }
            object[] targets;
            lock (subscribers)
            {
                targets = subscribers.ToArray();
            }
            foreach (var target in targets)
            {
                var handlers = target.GetType().GetInterfaces().Where(i => i.IsGenericType
                    && i.GetGenericTypeDefinition() == typeof(IHandle<>)
                    && i.GetGenericArguments()[0].IsInstanceOfType(message));
                foreach (var handler in handlers)
                {
                    try
                    {
                        handler.GetMethod("Handle").Invoke(target, new[] { message });
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }
    }
}
