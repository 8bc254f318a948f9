using System;

namespace Torverex.Contracts.Licensing
{
    /// <summary>
    /// Marks a class whose use is counted towards the licence coverage. A marker only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class TrackCoverageAttribute : Attribute
    {
    }
}
