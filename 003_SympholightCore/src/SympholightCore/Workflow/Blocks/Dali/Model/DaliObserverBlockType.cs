/*
 * Declares the ports and block properties of the DALI observer block, and provides two helpers
 * that turn a property descriptor into a design-time property with a fixed list of choices. The
 * static constructor creates four output ports and nine property descriptors. The block type
 * itself receives only DeviceStateProperty and TargetProperty; the other descriptors stay
 * reachable as public fields. Each Manufacture overload creates the design-time instance, blocks
 * text editing and allows unsetting. When given a list, it also loads the list as the available
 * values and selects its first entry.
 */
using System;
using System.Collections.Generic;
using A;
using Torverex.Base.Data;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    internal static partial class DaliObserverBlockType
    {
        /// <summary>
        /// All fields are assigned here rather than by initializers, so their declaration order
        /// below does not matter, and any static access, including Manufacture, runs this
        /// constructor first.
        /// </summary>
        static DaliObserverBlockType() {
            // TypePort passes the same string for both of its first two arguments.
            TypePort = new StringPortDescriptor(OPS.K(50290), OPS.K(50290), PortDirection.Out, AllowedPortModes.Active);
            StatePort = new StringPortDescriptor(OPS.K(135223), OPS.K(135250), PortDirection.Out, AllowedPortModes.Active);
            DetailsPort = new StringPortDescriptor(OPS.K(135279), OPS.K(135302), PortDirection.Out, AllowedPortModes.Active);
            StateChangedPort = new EventOutPortDescriptor(OPS.K(135323), OPS.K(135350));
            // The four state enums start at their type's default, the member with numeric value
            // zero. They share one sixth argument, while the target, device, line and group
            // descriptors share another.
            DeviceStateProperty = new EnumBlockPropertyDescriptor<DaliDeviceStateEventArgs.DeviceStateType>(OPS.K(135379), OPS.K(135250), default(DaliDeviceStateEventArgs.DeviceStateType), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(135398), OPS.K(135501), Array.Empty<IBlockDataType>());
            ConnectionStateProperty = new EnumBlockPropertyDescriptor<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>(OPS.K(135542), OPS.K(135587), default(DaliDeviceInfoStateEventArgs.DeviceStateConnectionType), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(135618), OPS.K(135501), Array.Empty<IBlockDataType>());
            WarningStateProperty = new EnumBlockPropertyDescriptor<DaliDeviceWarningStateEventArgs.DeviceStateWarningType>(OPS.K(135731), OPS.K(135770), default(DaliDeviceWarningStateEventArgs.DeviceStateWarningType), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(135795), OPS.K(135501), Array.Empty<IBlockDataType>());
            ErrorStateProperty = new EnumBlockPropertyDescriptor<DaliDeviceErrorStateEventArgs.DeviceStateErrorType>(OPS.K(135902), OPS.K(135937), default(DaliDeviceErrorStateEventArgs.DeviceStateErrorType), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(135958), OPS.K(135501), Array.Empty<IBlockDataType>());
            // Unlike the state enums, the target property starts at
            // DaliObserverBlockTarget.AllDaliDevices.
            TargetProperty = new EnumBlockPropertyDescriptor<DaliObserverBlockTarget>(OPS.K(136061), OPS.K(49398), DaliObserverBlockTarget.AllDaliDevices, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(136088), OPS.K(136248), Array.Empty<IBlockDataType>());
            DaliDeviceProperty = new SerializableBlockPropertyDescriptor<DaliDevice>(OPS.K(17324), OPS.K(136291), new DaliDevice(Guid.Empty, OPS.K(9957)), WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(136314), OPS.K(136248), Array.Empty<IBlockDataType>());
            // Line and group descriptors default to null and are not in the property list below;
            // either can be passed to the second Manufacture overload.
            LineProperty = new GuidDescriptionPairBlockPropertyDescriptor(OPS.K(50039), OPS.K(50039), null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(50052), OPS.K(136248), Array.Empty<IBlockDataType>());
            GroupProperty = new GuidDescriptionPairBlockPropertyDescriptor(OPS.K(136401), OPS.K(136412), null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(136433), OPS.K(136248), Array.Empty<IBlockDataType>());
            // Id and name ports come from DevicesDomainModelBlockTypes, not from
            // TargetBasedBlockTypes as in the line input blocks.
            var ports = new IPortDescriptor[] {
                DevicesDomainModelBlockTypes.IdPort,
                DevicesDomainModelBlockTypes.NamePort,
                TypePort,
                StatePort,
                DetailsPort,
                StateChangedPort
            };
            var properties = new BlockPropertyDescriptor[] {
                DeviceStateProperty,
                TargetProperty
            };
            // Uses the BlockType overload that takes a single Boolean and no interchangeable
            // inputs.
            BlockDefinition = new BlockType(OPS.K(136496), OPS.K(136521), false, ports, properties);
        }

        /// <summary>
        /// Builds the device picker for a block from DaliDeviceProperty. The optional list, when
        /// given, becomes the set of choices.
        /// </summary>
        internal static IDesignTimeBlockProperty<DaliDevice> Manufacture(IDesignTimeBlock block, IList<DaliDevice> propertyValues = null)
        {
            // The as-cast yields null when the instance does not implement
            // IDesignTimeBlockProperty<DaliDevice>; that case and a null result both reach the
            // throw below.
            var daliDeviceProperty = DaliDeviceProperty.CreateDesignTimeInstance(block) as IDesignTimeBlockProperty<DaliDevice>;

            if (daliDeviceProperty == null)
            {
                throw new ArgumentNullException(OPS.K(66080));
            }

            daliDeviceProperty.CanEditText = false;
            daliDeviceProperty.CanUnsetValue = true;

            // With a null list, the available values and Value keep whatever
            // CreateDesignTimeInstance gave them.
            if (propertyValues != null)
            {
                ((DesignTimeBlockProperty<DaliDevice>)daliDeviceProperty).UpdateAvailableValues(propertyValues);
                // Example: a list of devices A and B makes both selectable and selects A, while an
                // empty list clears the choices and sets Value to null. The cast above requires
                // the concrete DesignTimeBlockProperty<DaliDevice>; otherwise InvalidCastException
                // is thrown.
                daliDeviceProperty.Value = propertyValues.Count > 0 ? propertyValues[0] : null;
            }

            return daliDeviceProperty;
        }

        /// <summary>
        /// Same steps as the device overload, for whichever GuidDescriptionPair descriptor is
        /// passed, such as LineProperty or GroupProperty. The as-cast here is already to the
        /// concrete class, so no second cast is needed.
        /// </summary>
        internal static DesignTimeBlockProperty<GuidDescriptionPair> Manufacture(GuidDescriptionPairBlockPropertyDescriptor propertyDescriptor, IDesignTimeBlock block, IList<GuidDescriptionPair> propertyValues = null)
        {
            var guidDescriptionPairProperty = propertyDescriptor.CreateDesignTimeInstance(block) as DesignTimeBlockProperty<GuidDescriptionPair>;

            if (guidDescriptionPairProperty == null)
            {
                throw new ArgumentNullException(OPS.K(66080));
            }

            guidDescriptionPairProperty.CanEditText = false;
            guidDescriptionPairProperty.CanUnsetValue = true;

            if (propertyValues != null)
            {
                guidDescriptionPairProperty.UpdateAvailableValues(propertyValues);

                // Selects the first pair; an empty list clears Value to null.
                if (propertyValues.Count > 0)
                {
                    guidDescriptionPairProperty.Value = propertyValues[0];
                }
                else
                {
                    guidDescriptionPairProperty.Value = null;
                }
            }

            return guidDescriptionPairProperty;
        }

        /// <summary>
        /// String output ports and one event output which, with the two shared ports, make up the
        /// block's six ports.
        /// </summary>
        public static readonly StringPortDescriptor TypePort;
        public static readonly StringPortDescriptor StatePort;
        public static readonly StringPortDescriptor DetailsPort;
        public static readonly EventOutPortDescriptor StateChangedPort;
        public static readonly EnumBlockPropertyDescriptor<DaliDeviceStateEventArgs.DeviceStateType> DeviceStateProperty;
        public static readonly EnumBlockPropertyDescriptor<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType> ConnectionStateProperty;
        public static readonly EnumBlockPropertyDescriptor<DaliDeviceWarningStateEventArgs.DeviceStateWarningType> WarningStateProperty;
        public static readonly EnumBlockPropertyDescriptor<DaliDeviceErrorStateEventArgs.DeviceStateErrorType> ErrorStateProperty;
        /// <summary>
        /// The only non-state property in the block's property list; its default is AllDaliDevices.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<DaliObserverBlockTarget> TargetProperty;
        public static readonly SerializableBlockPropertyDescriptor<DaliDevice> DaliDeviceProperty;
        public static readonly GuidDescriptionPairBlockPropertyDescriptor LineProperty;
        public static readonly GuidDescriptionPairBlockPropertyDescriptor GroupProperty;
        /// <summary>
        /// Built last in the static constructor from the port and property arrays.
        /// </summary>
        public static readonly IBlockType BlockDefinition;
    }
}
