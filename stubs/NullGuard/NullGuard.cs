// Stands in for the NullGuard.Fody attributes (NullGuard, AllowNull, ValidationFlags). No weaving:
// the code that uses them already holds its own null checks.
using System;

namespace NullGuard
{
    [Flags]
    public enum ValidationFlags
    {
        None = 0,
        AllPublic = 1
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class NullGuardAttribute : Attribute
    {
        public NullGuardAttribute(ValidationFlags flags)
        {
            Flags = flags;
        }

        public ValidationFlags Flags { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue)]
    public sealed class AllowNullAttribute : Attribute
    {
    }
}
