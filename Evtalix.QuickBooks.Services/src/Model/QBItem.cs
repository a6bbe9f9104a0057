using System;

namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Item; a new item known only by its full name takes that as its name.
    /// </summary>
    [Serializable]
    public class QBItem : QBObject, IQBItem
    {
        private string _name;

        public QBItem()
        {
            IsActive = true;
        }

        public string Name
        {
            get { return _name ?? FullName; }
            set { _name = value; }
        }

        public string Description { get; set; }

        public bool IsActive { get; set; }

        public IQBItem Parent { get; set; }

        public IQBAccount Account { get; set; }

        public QBItemType ItemType { get; set; }

        public double Price { get; set; }
    }
}
