using System;
using System.Diagnostics;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// Reflection helpers for the data accessors' loggers.
    /// </summary>
    internal static class Reflection
    {
        /// <summary>
        /// The type whose code reads this property (the type a logger is named after).
        /// </summary>
        public static Type RealDeclaringType
        {
            get { return new StackFrame(1, false).GetMethod()?.DeclaringType; }
        }
    }
}
