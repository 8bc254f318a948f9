using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Who may read and write a content object property: the design-time model, the runtime
    /// model, or both. A property that is writable by scripts and clients has all of
    /// DesignTimeWrite, RuntimeRead and RuntimeWrite (mask 14).
    /// </summary>
    [Flags]
    public enum ContentObjectPropertyAccess
    {
        None = 0,
        DesignTimeRead = 1,
        DesignTimeWrite = 2,
        RuntimeRead = 4,
        RuntimeWrite = 8,
        Inspectable = 16,

        /// <summary>Read at design time and at runtime, written by neither from outside.</summary>
        DtrRtr = DesignTimeRead | RuntimeRead,

        /// <summary>Readable everywhere, written only by the runtime object itself.</summary>
        ReadingLocalWriting = DesignTimeRead | RuntimeRead | RuntimeWrite,

        /// <summary>Clients may request a change of the value.</summary>
        WriteRequest = DesignTimeWrite | RuntimeRead | RuntimeWrite,

        InspectableForReadingAndWriting = DesignTimeRead | DesignTimeWrite | RuntimeRead | RuntimeWrite | Inspectable
    }
}
