using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightDotNet.Workflow;

namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Represents a <see cref="DataPortDescriptor"/> that can change its <see cref="IBlockDataType"/>.
    /// </summary>
    public sealed class DynamicPortDescriptor : DataPortDescriptor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="ArgumentNullException"><see cref="dataTypes"/> is null</exception>
        /// <exception cref="ArgumentException"><see cref="dataTypes"/> is empty</exception>
        /// <param name="identifier"><see cref="IPortDescriptor.Identifier"/></param>
        /// <param name="displayName"><see cref="IPortDescriptor.DisplayName"/></param>
        /// <param name="direction"><see cref="DataPortDescriptor.Direction"/></param>
        /// <param name="portModes"><see cref="DataPortDescriptor.PortModes"/></param>
        /// <param name="category"><see cref="DataPortDescriptor.Category"/></param>
        /// <param name="minimumVectorSize"><see cref="DataPortDescriptor.MinimumVectorSize"/></param>
        /// <param name="maximumVectorSize"><see cref="DataPortDescriptor.MaximumVectorSize"/></param>
        /// <param name="dataTypes"><see cref="DataPortDescriptor.DataType"/> where all but the first value is a <see cref="DataPortDescriptor.PermittedTypes"/></param>
        public DynamicPortDescriptor(
            string identifier,
            string displayName,
            PortDirection direction,
            AllowedPortModes portModes = AllowedPortModes.Both,
            string category = null,
            int minimumVectorSize = 1,
            int maximumVectorSize = 1,
            params IBlockDataType[] dataTypes)
            : base(
                identifier,
                displayName,
                direction,
                portModes,
                category,
                minimumVectorSize,
                maximumVectorSize,
                dataTypes)
        {
            // The base constructor has already received the array by the time these checks run, so
            // they only reject it afterwards; null and empty are both refused.
            if (dataTypes == null)
            {
                throw new ArgumentNullException("dataTypes");
            }

            // The first element becomes the port's data type and any further elements are the
            // permitted alternatives, so the array needs at least one entry.
            if (dataTypes.Length == 0)
            {
                throw new ArgumentException("At least one block data type must be specified.", "dataTypes");
            }
        }

        /// <summary>
        /// Constructor with a default <see cref="MinimumVectorSize"/> and <see cref="MaximumVectorSize"/> of 1.
        /// </summary>
        /// <exception cref="ArgumentNullException"><see cref="dataTypes"/> is null</exception>
        /// <exception cref="ArgumentException"><see cref="dataTypes"/> is empty</exception>
        /// <param name="identifier"><see cref="IPortDescriptor.Identifier"/></param>
        /// <param name="displayName"><see cref="IPortDescriptor.DisplayName"/></param>
        /// <param name="direction"><see cref="DataPortDescriptor.Direction"/></param>
        /// <param name="portModes"><see cref="DataPortDescriptor.PortModes"/></param>
        /// <param name="category"><see cref="DataPortDescriptor.Category"/></param>
        /// <param name="dataTypes"><see cref="DataPortDescriptor.DataType"/> where all but the first element is a <see cref="DataPortDescriptor.PermittedTypes"/></param>
        public DynamicPortDescriptor(
            string identifier,
            string displayName,
            PortDirection direction,
            AllowedPortModes portModes = AllowedPortModes.Both,
            string category = null,
            params IBlockDataType[] dataTypes)
            : this(
                identifier,
                displayName,
                direction,
                portModes,
                category,
                1,
                1,
                dataTypes)
        {
        }

        /// <summary>
        /// <see cref="IPortDescriptor.CreateDesignTimePort"/>
        /// </summary>
        public override IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner)
        {
            // Design-time ports from this descriptor are dynamic, so the editor can switch the
            // port's data type among the permitted ones.
            return new DynamicDesignTimePort(this, owner);
        }

        /// <summary>
        /// <see cref="DataPortDescriptor.CreateRuntimePort"/>
        /// </summary>
        internal RuntimePort CreateRuntimePort(RuntimeBlock owner, IBlockDataType dataType, IPortAttribute[] attributes)
        {
            // A non-null data type chosen for this instance takes precedence; with null, the port
            // falls back to the descriptor's default data type.
            return dataType != null
                       ? ((IBlockDataTypeInternal)dataType).CreateRuntimePort(owner, this, attributes)
                       : CreateRuntimePort(owner, attributes);
        }

        /// <summary>
        /// <see cref="DataPortDescriptor.CreateRuntimePort"/>
        /// </summary>
        internal override RuntimePort CreateRuntimePort(RuntimeBlock owner, IPortAttribute[] attributes)
        {
            // The runtime port is created through the data type, so its value type follows
            // DataType rather than being fixed by this class.
            return ((IBlockDataTypeInternal)this.DataType).CreateRuntimePort(owner, this, attributes);
        }

    }
}
