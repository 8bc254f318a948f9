using System;

namespace Scripting
{
    /// <summary>
    /// Marks the members of a scripting wrapper that scripts call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ScriptActivatorAttribute : Attribute
    {
    }
}
