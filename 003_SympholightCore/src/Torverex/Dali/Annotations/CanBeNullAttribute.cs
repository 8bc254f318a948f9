using System;

namespace Torverex.Dali.Annotations
{
    /// <summary>
    /// Marks a value that may be null, for code analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
