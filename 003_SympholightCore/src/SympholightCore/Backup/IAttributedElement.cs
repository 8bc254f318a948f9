using System;
using System.Collections.Generic;


namespace SympholightCore.Backup
{
    /// <summary>
    /// Interface for addressing the attributes of an implementing class.
    /// </summary>
    public interface IAttributedElement : IDisposable
    {
        /// <summary>
        /// Attributes keyed by name, read-only as a dictionary.
        /// </summary>
        IReadOnlyDictionary<string, IAttributeAccessor> Attributes { get; }
    }
}
