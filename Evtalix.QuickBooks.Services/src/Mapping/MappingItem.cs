using System;

namespace Evtalix.QuickBooks.Services.Mapping
{
    /// <summary>
    /// One row of the mapping table: the local entity's type and id, and the QuickBooks full name it maps to.
    /// </summary>
    [Serializable]
    public class MappingItem
    {
        public MappingItemObjectType Type { get; set; }

        public int Key { get; set; }

        public string Value { get; set; }
    }
}
