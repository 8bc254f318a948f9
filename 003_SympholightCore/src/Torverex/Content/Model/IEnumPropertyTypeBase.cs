using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The property type of an enumeration, whatever the enumeration.
    /// </summary>
    public interface IEnumPropertyTypeBase
    {
        /// <summary>
        /// The enumeration.
        /// </summary>
        Type RuntimeValueType { get; }
    }
}
