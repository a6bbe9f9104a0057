// Stands in for System.Runtime.InteropServices.TypeIdentifierAttribute inside the QBFC12Lib namespace only,
// so that the interop files compiled here (../../Evtalix.QuickBooks.Services/src/QBFC12Lib) become ordinary
// types of this assembly: with the real attribute C# takes them for embedded (NoPIA) local types, which no
// other assembly can use.
using System;

namespace QBFC12Lib
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Delegate)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute()
        {
        }

        public TypeIdentifierAttribute(string scope, string identifier)
        {
        }
    }
}
