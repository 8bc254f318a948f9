using System;

namespace Sympholight.Annotations
{
    /// <summary>
    /// Marks a collection whose items are never null, for code analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate)]
    public sealed class ItemNotNullAttribute : Attribute
    {
    }
}
