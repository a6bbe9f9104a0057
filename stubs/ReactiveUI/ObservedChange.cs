// Stand-in for ReactiveUI's property observation: IObservedChange, ObservableForProperty, Value(), GetValue() and BindTo.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reflection;

namespace ReactiveUI
{
    public interface IObservedChange<out TSender, out TValue>
    {
        TSender Sender { get; }

        TValue Value { get; }
    }

    public class ObservedChange<TSender, TValue> : IObservedChange<TSender, TValue>
    {
        public ObservedChange(TSender sender, TValue value)
        {
            Sender = sender;
            Value = value;
        }

        public TSender Sender { get; }

        public TValue Value { get; }
    }

    public static class ObservedChangeMixins
    {
        /// <summary>
        /// Reports each later change of the value at the end of the path (not the current one),
        /// with the value read when it changed. Every INotifyPropertyChanged object on the path is
        /// watched, so a change of an intermediate object reports the value reached through the
        /// new one and watches it from then on; a null on the way reports nothing.
        /// </summary>
        public static IObservable<IObservedChange<TSender, TValue>> ObservableForProperty<TSender, TValue>(this TSender sender, Expression<Func<TSender, TValue>> property)
        {
            var path = MemberPath(property);
            return Observable.Create<IObservedChange<TSender, TValue>>(observer =>
            {
                var gate = new object();
                var watched = new INotifyPropertyChanged[path.Length];
                var handlers = new PropertyChangedEventHandler[path.Length];

                void Watch(int from, object owner)
                {
                    for (var i = from; i < path.Length; i++)
                    {
                        if (watched[i] != null) watched[i].PropertyChanged -= handlers[i];
                        watched[i] = owner as INotifyPropertyChanged;
                        if (watched[i] != null) watched[i].PropertyChanged += handlers[i];
                        owner = owner == null || i == path.Length - 1 ? null : Read(path[i], owner);
                    }
                }

                for (var i = 0; i < path.Length; i++)
                {
                    var index = i;
                    handlers[i] = (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != path[index].Name) return;
                        object value = sender;
                        lock (gate)
                        {
                            if (index < path.Length - 1) Watch(index + 1, Read(path[index], s));
                            foreach (var member in path)
                            {
                                if (value == null) return;
                                value = Read(member, value);
                            }
                        }
                        observer.OnNext(new ObservedChange<TSender, TValue>(sender, (TValue)value));
                    };
                }

                lock (gate) Watch(0, sender);
                return () =>
                {
                    lock (gate) Watch(0, null);
                };
            });
        }

        public static IObservable<TValue> Value<TSender, TValue>(this IObservable<IObservedChange<TSender, TValue>> changes)
        {
            return changes.Select(c => c.Value);
        }

        public static TValue GetValue<TSender, TValue>(this IObservedChange<TSender, TValue> change)
        {
            return change.Value;
        }

        /// <summary>
        /// Sets each value to the property at the end of the path, followed from the target at
        /// that moment; a null on the way skips the value.
        /// </summary>
        public static IDisposable BindTo<TValue, TTarget>(this IObservable<TValue> source, TTarget target, Expression<Func<TTarget, TValue>> property)
        {
            var path = MemberPath(property);
            var last = path[path.Length - 1];
            return source.Subscribe(value =>
            {
                object owner = target;
                for (var i = 0; i < path.Length - 1 && owner != null; i++) owner = Read(path[i], owner);
                if (owner == null) return;
                if (last is PropertyInfo p) p.SetValue(owner, value);
                else ((FieldInfo)last).SetValue(owner, value);
            });
        }

        private static MemberInfo[] MemberPath(LambdaExpression property)
        {
            var path = new List<MemberInfo>();
            var body = property.Body;
            while (body is MemberExpression member)
            {
                path.Insert(0, member.Member);
                body = member.Expression;
            }
            if (path.Count == 0 || !(body is ParameterExpression))
                throw new ArgumentException("Expected a property path such as x => x.A.B.", nameof(property));
            return path.ToArray();
        }

        private static object Read(MemberInfo member, object owner)
        {
            return member is PropertyInfo p ? p.GetValue(owner) : ((FieldInfo)member).GetValue(owner);
        }
    }
}
