using System;

namespace Sympholight.PropertyEditor
{
    /// <summary>
    /// Converter interface that creates an explicit <see cref="System.Type"/> relationship for the input and output side of the converter.
    /// </summary>
    public interface ITypeChangingConverter
    {
        /// <summary>
        /// Outbound is the converter's output type; GetInboundType gives the input type.
        /// </summary>
        Type GetOutboundType();

        Type GetInboundType();
    }
}
