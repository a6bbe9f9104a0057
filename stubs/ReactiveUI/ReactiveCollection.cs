// Stand-in for ReactiveUI's ReactiveCollection<T> and its CreateCollection() extension.
using System;
using System.Collections.ObjectModel;

namespace ReactiveUI
{
    public class ReactiveCollection<T> : ObservableCollection<T>
    {
    }

    public static class ReactiveCollectionMixins
    {
        /// <summary>
        /// Adds each item as the source sends it, on the sending thread; a source that sends at
        /// once has filled the collection when this returns, and its error is thrown here.
        /// </summary>
        public static ReactiveCollection<T> CreateCollection<T>(this IObservable<T> source)
        {
            var collection = new ReactiveCollection<T>();
            source.Subscribe(collection.Add);
            return collection;
        }
    }
}
