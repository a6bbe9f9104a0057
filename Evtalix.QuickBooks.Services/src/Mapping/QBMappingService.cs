/*
 * Keeps a list of mapping items, each a value filed under an entity kind and an integer key, and
 * stores it as a binary file in per-user, per-assembly isolated storage. The list is loaded lazily
 * on first access to MappingItems, either from that file or from a list given to the constructor.
 * Add and Remove change only the in-memory list. Nothing reaches disk until Save runs. Save
 * overwrites the file and swaps in a fresh lazy loader, so the next read reloads what was just
 * written.
 */
namespace Evtalix.QuickBooks.Services.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using QBServices.Contracts;

    public class QBMappingService : IMappingService
    {
        private static NLog.Logger AnotarLogger = NLog.LogManager.GetLogger("Evtalix.QuickBooks.Services.Mapping.QBMappingService");

        /// <summary>
        /// Load and save both open this file name in the same isolated storage scope, so they
        /// always work on the same file.
        /// </summary>
        private const string StorePath = "mappingitems.dat";
        /// <summary>
        /// Save replaces this field after a successful write. Every read goes through MappingItems,
        /// so it always sees the current list.
        /// </summary>
        private Lazy<IList<MappingItem>> _mappingItems;
        public QBMappingService()
        {
            // Isolated storage is not touched until MappingItems is first read.
            _mappingItems = new Lazy<IList<MappingItem>>(GetMappingItems);
        }
        public QBMappingService(IList<MappingItem> mappingItems)
        {
            if (mappingItems == null) throw new ArgumentNullException("mappingItems", "[NullGuard] mappingItems is null.");

            // The supplied list is used as given, with no storage read, until a Save replaces this
            // loader with one that reads the file.
            _mappingItems = new Lazy<IList<MappingItem>>(() => mappingItems);
        }

        public virtual IList<MappingItem> MappingItems
        {
            get
            {
                // Throws if the loaded value is null, for example when the stored object is not an
                // IList<MappingItem> and the `as` cast yields null.
                return _mappingItems.Value ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Mapping.MappingItem> Evtalix.QuickBooks.Services.Mapping.QBMappingService::MappingItems()' is null.");
            }
        }

        protected IList<MappingItem> GetMappingItems()
        {
            var stopwatch = Stopwatch.StartNew();
            IList<MappingItem> result;
            try
            {
                using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    if (!store.FileExists(StorePath))
                    {
                        // A missing file gives an empty list, so a first run starts with no
                        // mappings instead of failing.
                        result = new List<MappingItem>();
                    }
                    else
                    {
                        using (var stream = new IsolatedStorageFileStream(StorePath, FileMode.Open, store))
                        {
                            // The binder limits which types the stream may name; any other type
                            // makes deserialization throw a SerializationException.
                            IFormatter formatter = new BinaryFormatter { Binder = new MappingItemsBinder() };
                            result = formatter.Deserialize(stream) as IList<MappingItem>;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                string msg =
                    string.Format(
                        "Exception occurred in 'IList<MappingItem> GetMappingItems()'. ");

                if (AnotarLogger.IsErrorEnabled) AnotarLogger.ErrorException(msg, exc);

                // The error is logged and then rethrown unchanged, so the caller sees the original
                // exception.
                throw;
            }

            stopwatch.Stop();
            Debug.WriteLine("QBMappingService.GetMappingItems " + stopwatch.ElapsedMilliseconds + "ms");
            return result;
        }

        protected void Save(MappingItem[] items)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                using (var store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
                {
                    // FileMode.Create truncates any existing file, so each save replaces the whole
                    // stored list.
                    using (var stream = new IsolatedStorageFileStream(StorePath, FileMode.Create, store))
                    {
                        IFormatter formatter = new BinaryFormatter();
                        // The items are written as a List<MappingItem>, which the binder accepts
                        // on reload. If writing throws, the loader is not replaced and the
                        // in-memory list stays as it was.
                        formatter.Serialize(stream, items.ToList());
                    }
                }

                //force a refresh
                _mappingItems = new Lazy<IList<MappingItem>>(GetMappingItems);
            }
            catch (Exception exc)
            {
                var msg = string.Format("Exception occurred in 'Void Save(MappingItem[])'.  items '{0}'", items);
                if (AnotarLogger.IsErrorEnabled) AnotarLogger.ErrorException(msg, exc);

                throw;
            }

            stopwatch.Stop();
            Debug.WriteLine("QBMappingService.Save " + stopwatch.ElapsedMilliseconds + "ms");
        }

        public virtual void Save()
        {
            // Saves a snapshot array of the current in-memory list, including any unsaved Add or
            // Remove changes.
            Save(MappingItems.ToArray());
        }

        private MappingItemObjectType GetMappingItemType(IEntity entity)
        {
            // The checks run in this order, so an entity that implements several of these
            // interfaces takes the first one that matches. Any other entity is classed as
            // TimeEntres.
            if (entity is ICustomer) return MappingItemObjectType.Customers;
            if (entity is IProject) return MappingItemObjectType.Projects;
            if (entity is ITask) return MappingItemObjectType.Tasks;
            if (entity is IUser) return MappingItemObjectType.Users;
            return MappingItemObjectType.TimeEntres;
        }

        public virtual string GetMappingItemValue(IEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity", "[NullGuard] entity is null.");

            return GetMappingItemValue(GetMappingItemType(entity), entity.Id);
        }

        public virtual MappingItem GetMappingItem(IEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity", "[NullGuard] entity is null.");

            return GetMappingItem(GetMappingItemType(entity), entity.Id);
        }

        public string GetMappingItemValue(MappingItemObjectType type, int key)
        {
            // SingleOrDefault throws if two items share the same type and key. When none match,
            // the method returns null.
            var item = MappingItems.SingleOrDefault(m => m.Type == type && m.Key == key);
            return item != null ? item.Value : null;
        }

        public MappingItem GetMappingItem(MappingItemObjectType type, int key)
        {
            return MappingItems.SingleOrDefault(m => m.Type == type && m.Key == key);
        }

        public virtual void Add(IEntity entity, string value)
        {
            if (entity == null) throw new ArgumentNullException("entity", "[NullGuard] entity is null.");
            if (value == null) throw new ArgumentNullException("value", "[NullGuard] value is null.");

            var type = GetMappingItemType(entity);
            // Acts as an upsert: an existing item for this type and key has its value overwritten,
            // and otherwise a new item is appended. A later Save is needed to persist the change.
            var item = MappingItems.SingleOrDefault(m => m.Type == type && m.Key == entity.Id);
            if (item == null)
            {
                if (!MappingItems.Any(m => m.Type == type && m.Key == entity.Id))
                {
                    MappingItems.Add(new MappingItem
                    {
                        Type = type,
                        Key = entity.Id,
                        Value = value
                    });
                }
            }
            else
            {
                item.Value = value;
            }
        }

        public MappingItem GetDefaultMappingItem(MappingItemObjectType type)
        {
            // Returns the item whose key is 0 for this type, or null if there is none.
            return MappingItems.SingleOrDefault(m => m.Type == type && m.Key == 0);
        }

        public void Remove(IEntity entity)
        {
            if (entity == null) throw new ArgumentNullException("entity", "[NullGuard] entity is null.");

            var type = GetMappingItemType(entity);
            var item = MappingItems.SingleOrDefault(m => m.Type == type && m.Key == entity.Id);
            // Does nothing when no item matches. The removal is in memory only until Save runs.
            if (item != null) MappingItems.Remove(item);
        }

        private sealed class MappingItemsBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                // Accepts only List<MappingItem> or types from MappingItem's own assembly. A name
                // that does not resolve also falls through to the exception.
                if (type != null && (type == typeof(List<MappingItem>) || type.Assembly == typeof(MappingItem).Assembly))
                    return type;

                throw new SerializationException("Unexpected type in mapping store: " + typeName);
            }
        }
    }
}
