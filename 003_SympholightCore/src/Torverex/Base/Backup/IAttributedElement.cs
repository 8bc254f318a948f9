namespace Torverex.Base.Backup
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Describes an element which has some attributes
    /// </summary>
    public interface IAttributedElement : IDisposable
    {
        /// <summary>
        /// A read-only view keyed by string; callers cannot add or remove attributes through it.
        /// </summary>
        IReadOnlyDictionary<string, IAttributeAccessor> Attributes { get; }
    }
}
