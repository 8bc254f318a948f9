using System;

namespace Sympholight.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged, for code analysis.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
