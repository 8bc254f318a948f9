using System;

namespace Sympholight.Annotations
{
    /// <summary>
    /// Marks a value that is never null, for code analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
