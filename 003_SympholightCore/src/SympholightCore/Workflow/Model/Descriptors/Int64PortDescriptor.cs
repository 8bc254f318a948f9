using System;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Represents an <see cref="IPortDescriptor"/> where the expected data type is a <see cref="System.Int64"/>.
    /// </summary>
    public sealed class Int64PortDescriptor : DataPortDescriptor<Int64, Int64>
    {
        /// <summary>
        /// <see cref="IPortDescriptor.Identifier"/>
        /// </summary>
        /// <param name="identifier"><see cref="IPortDescriptor.Identifier"/></param>
        /// <param name="displayName"><see cref="IPortDescriptor.DisplayName"/></param>
        /// <param name="direction"><see cref="DataPortDescriptor.Direction"/></param>
        /// <param name="portModes"><see cref="DataPortDescriptor.PortModes"/></param>
        /// <param name="category"><see cref="DataPortDescriptor.Category"/></param>
        /// <param name="minimumVectorSize"><see cref="DataPortDescriptor.MinimumVectorSize"/></param>
        /// <param name="maximumVectorSize"><see cref="DataPortDescriptor.MaximumVectorSize"/></param>
        public Int64PortDescriptor(
            string identifier,
            string displayName,
            PortDirection direction,
            AllowedPortModes portModes = AllowedPortModes.Both,
            string category = null,
            int minimumVectorSize = 1,
            int maximumVectorSize = 1)
            : base(
                identifier,
                displayName,
                direction,
                portModes,
                category,
                minimumVectorSize,
                maximumVectorSize,
                LongBlockProperty.Type)
        {
        }

    }
}
