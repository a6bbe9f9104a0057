// Stand-in for Caliburn.Micro's event aggregator: IHandle<T>, IEventAggregator and EventAggregator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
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
    /// Holds its subscribers and hands each published message to every IHandle&lt;T&gt; of every
    /// subscriber whose T the message is (variant generic interfaces included). Like the library's
    /// default, it delivers on the UI thread: the thread of the Dispatcher it was made on (the
    /// publishing thread when that had none), waiting for it. A handler's exception reaches the
    /// publisher.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<object> subscribers = new List<object>();
        private readonly Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);

        public virtual void Subscribe(object subscriber)
        {
            lock (subscribers)
            {
                if (!subscribers.Any(s => ReferenceEquals(s, subscriber))) subscribers.Add(subscriber);
            }
        }

        public virtual void Publish(object message)
        {
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                // Background: Mono's Dispatcher may lose an operation queued from another thread at
                // one priority while it runs one of another; its Invoke also does not hand back errors.
                ExceptionDispatchInfo error = null;
                dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    try { Publish(message); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                }));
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
