using System.Collections.Generic;

namespace Evtalix.QuickBooks.Services.Extensions
{
    public static class EnumerableExtension
    {
        /// <summary>
        /// A sequence of the one item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }
}
