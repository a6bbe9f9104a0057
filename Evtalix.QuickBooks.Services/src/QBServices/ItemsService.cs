/*
 * Reads and creates QuickBooks items through the QBFC session, handling only service items in both
 * directions. GetItems sends an item query with an "All" active-status filter and turns the
 * response into QBItem objects. GetItem looks names up in the session's Session.Items cache, after
 * trimming and transliterating them to ASCII. CreateItem sends an ItemServiceAdd request and adds
 * the result to that same cache, so later lookups find the new item without another query.
 * GetOrCreateItem chains the lookup and the creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.QuickBooks.Services.Extensions;
using Evtalix.QuickBooks.Services.Model;
using BinaryAnalysis.UnidecodeSharp;
using NLog;
using QBFC12Lib;

namespace Evtalix.QuickBooks.Services.QBServices
{
    public class ItemsService : QBService, IItemsService
    {
        public ItemsService(IQBSession session) : base(session) { }

        public IList<IQBItem> GetItems()
        {
            // The field list limits which elements come back in each item record. SetListFilter
            // below widens the query to inactive items as well.
            var response = this.GetDataList<IItemQuery>(new[] { "FullName", "Name", "ParentRef", "IsActive", "SalesOrPurchase", "ExternalGUID", "ListID", "TimeCreated", "TimeModified" });
            return GetItemsFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBItem> Evtalix.QuickBooks.Services.QBServices.ItemsService::GetItems()' is null.");
        }

        public IQBItem GetItem(string itemFullName)
        {
            if (itemFullName == null) throw new ArgumentNullException(nameof(itemFullName), "[NullGuard] itemFullName is null.");
            // The name is normalized the same way CreateItem normalizes Name, so a stored
            // transliterated name matches a later lookup of the original text.
            var name = itemFullName.Trim().Unidecode();
            // SingleOrDefault throws if two cached items match case-insensitively, for example
            // "Labor" and "LABOR".
            var existing = Session.Items.SingleOrDefault(j => j.FullName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            IQBItem result;
            if (existing == null)
            {
                // Only FullName is set here. The caller must fill Name and ItemType before
                // CreateItem can send a request.
                result = new QBItem {Status = QBObjectStatus.New, FullName = name};
            }
            else
            {
                // This changes the status on the shared cached object itself, not on a copy.
                existing.Status = QBObjectStatus.Exists;
                result = existing;
            }
            return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBItem Evtalix.QuickBooks.Services.QBServices.ItemsService::GetItem(System.String)' is null.");
        }

        public IQBItem GetOrCreateItem(string itemFullName)
        {
            if (itemFullName == null) throw new ArgumentNullException(nameof(itemFullName), "[NullGuard] itemFullName is null.");
            // An item already in the cache is returned unchanged. A New item goes to CreateItem,
            // which may return it marked Canceled instead of adding it.
            var item = GetItem(itemFullName); var result = item.Status == QBObjectStatus.New ? CreateItem(item) : item; return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBItem Evtalix.QuickBooks.Services.QBServices.ItemsService::GetOrCreateItem(System.String)' is null.");
        }

        public IQBItem CreateItem(IQBItem item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item), "[NullGuard] item is null.");
            IQBItem result;
            // Items with any other status, such as Exists or Canceled, are returned as they are,
            // without a request.
            if (item.Status == QBObjectStatus.New || item.Status == QBObjectStatus.Undefined)
            {
                AnotarLogger.Debug("Method: 'IQBItem CreateItem(IQBItem)'. Line: ~63. QB CreateItem {0}", item.Name);
                // Only service items can be added. Any other type is marked Canceled and no
                // request is sent.
                if (item.ItemType != QBItemType.Service)
                {
                    AnotarLogger.Debug("Method: 'IQBItem CreateItem(IQBItem)'. Line: ~68. QB CreateItem return Canceled");
                    item.Status = QBObjectStatus.Canceled;
                    result = item;
                }
                else
                {
                    var request = Session.GetRequest();

                    var addItem = request.AppendItemServiceAddRq();
                    addItem.Name.SetValue(item.Name.Trim().Unidecode());
                    if (item.Parent != null) addItem.ParentRef.FullName.SetValue(item.Parent.GetCurrentItemFullName());
                    if (item.Account != null)
                        addItem.ORSalesPurchase.SalesOrPurchase.AccountRef.FullName.SetValue(item.Account
                            .GetCurrentAccountFullName());
                    if (item.Description != null) addItem.ORSalesPurchase.SalesOrPurchase.Desc.SetValue(item.Description);
                    // A price of zero or less is left out, so QuickBooks applies its own default.
                    if (item.Price > 0) addItem.ORSalesPurchase.SalesOrPurchase.ORPrice.Price.SetValue(item.Price);
                    addItem.IsActive.SetValue(item.IsActive);

                    var doRequestResult = DoRequestSafely<IQBItem>(item, request);
                    // Caching the result lets GetItem find the new item in the same session.
                    // Whatever DoRequestSafely returns is added here, whatever its status.
                    Session.Items.Add(doRequestResult);
                    result = doRequestResult;
                }
            }
            else
            {
                result = item;
            }

            return result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBItem Evtalix.QuickBooks.Services.QBServices.ItemsService::CreateItem(Evtalix.QuickBooks.Services.Model.IQBItem)' is null.");
        }

        #region Parse request service response

        private IList<IQBItem> GetItemsFromResponse(IResponse response)
        {
            var items = new List<IQBItem>();
            // If the response detail is not an item list, for example when the query found
            // nothing, an empty list is returned instead of null.
            if (!(response.Detail is IORItemRetList itemsResponse)) return items;

            for (var i = 0; i < itemsResponse.Count; i++)
            {
                var item = itemsResponse.GetAt(i);
                if (item == null)
                {
                    // Reading stops at the first null entry, so any entries after it are skipped.
                    break;
                }
                var extendedItem = new QBItem { Status = QBObjectStatus.Exists };

                if (item.ItemServiceRet != null)
                {
                    var serviceResponse = item.ItemServiceRet;
                    extendedItem.ItemType = QBItemType.Service;
                    extendedItem.IsActive = serviceResponse.IsActive.GetValue();
                    extendedItem.Name = serviceResponse.Name.GetValue();
                    extendedItem.FullName = serviceResponse.FullName.GetValue();
                    if (serviceResponse.ParentRef != null && serviceResponse.ParentRef.FullName != null)
                        extendedItem.Parent = QBItemExtension.ParseItem(extendedItem, serviceResponse.ParentRef.FullName.GetValue());

                    var service = serviceResponse.ORSalesPurchase;
                    if (service != null && service.SalesOrPurchase != null)
                    {
                        // A missing description becomes an empty string, not null.
                        extendedItem.Description = service.SalesOrPurchase.Desc != null
                            ? service.SalesOrPurchase.Desc.GetValue()
                            : string.Empty;
                        // When ORPrice is absent, Price keeps its default. When ORPrice is present
                        // but Price is not, Price is set to 0.
                        if (service.SalesOrPurchase.ORPrice != null)
                            extendedItem.Price = service.SalesOrPurchase.ORPrice.Price != null ? service.SalesOrPurchase.ORPrice.Price.GetValue() : 0;
                        var account = service.SalesOrPurchase.AccountRef;
                        if (account != null && account.FullName != null)
                        {
                            extendedItem.Account = QBAccountExtension.ParseAccount(
                                new QBAccount {Status = QBObjectStatus.Exists},
                                account.FullName.GetValue()
                            );
                        }
                    }

                    if (item.ItemServiceRet.ExternalGUID != null)
                        extendedItem.ExternalGuid = Guid.Parse(serviceResponse.ExternalGUID.GetValue());
                    if (serviceResponse.ListID != null) extendedItem.ListId = serviceResponse.ListID.GetValue();
                    if (serviceResponse.TimeCreated != null)
                        extendedItem.TimeCreated = serviceResponse.TimeCreated.GetValue();
                    if (serviceResponse.TimeModified != null)
                        extendedItem.TimeModified = serviceResponse.TimeModified.GetValue();

                    items.Add(extendedItem);
                }
                else
                {
                    // Non-service items are marked NotSupported, but they are never added to the
                    // list, so callers only ever see service items.
                    extendedItem.Status = QBObjectStatus.NotSupported;
                }
            }

            return items;
        }
        #endregion
        #region Setup filter

        public override void SetListFilter<T>(ref T query)
        {
            if (query == null) throw new ArgumentNullException(nameof(query), "[NullGuard] query is null.");
            // "All" includes inactive items, so GetItem can match an inactive name instead of
            // trying to add a duplicate. Query types other than IItemQuery are left unchanged.
            if (query is IItemQuery q) q.ORListQuery.ListFilter.ActiveStatus.SetAsString("All");
        }
        #endregion

        /// <summary>
        /// This shared static logger is used only for the debug tracing in CreateItem.
        /// </summary>
        static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.Services.QBServices.ItemsService");
    }
}
