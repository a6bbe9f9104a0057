/*
 * Converts between colon-separated item paths and chains of item objects linked by Parent.
 * ParseItem builds the chain from a path, and GetCurrentItemFullName walks a chain back into a
 * path, trimming each name.
 */
using System;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;

namespace Evtalix.QuickBooks.Services.Extensions
{
    public static class QBItemExtension
    {
        /// <summary>
        /// Uses the receiver only for its ItemType and returns a new leaf. For "A:B", A is created
        /// with no parent and FullName "A", then B under A with FullName "A:B", and B is returned.
        /// </summary>
        public static IQBItem ParseItem(this IQBItem item, string itemFullName)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (string.IsNullOrEmpty(itemFullName))
                throw new ArgumentNullException("itemFullName");

            var itemNames = itemFullName.Split(':');
            IQBItem lastParent = null;
            for (int i = 0; i < itemNames.Length; i++)
            {
                lastParent = new QBItem()
                {
                    Name = itemNames[i],
                    Parent = lastParent,
                    Status = QBObjectStatus.Undefined,
                    FullName = string.Join(":", itemNames, 0, i + 1),
                    ItemType = item.ItemType
                };
            }

            return lastParent;
        }
        
        /// <summary>
        /// Recurses to the root first, so a chain A then child B yields "A:B". A null Name at any
        /// level throws when Trim is called.
        /// </summary>
        public static string GetCurrentItemFullName(this IQBItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            return item.Parent == null
                                ? item.Name.Trim()
                                : GetCurrentItemFullName(item.Parent) + ':' + item.Name.Trim();
        }
    }
}
