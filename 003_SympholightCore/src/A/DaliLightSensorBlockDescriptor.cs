/*
 * Builds, once, the property and port descriptors and the single block type for a DALI light
 * sensor block, and defines the design-time block and factory that create blocks of that type.
 * Every field of the descriptor class is filled by its static constructor, which runs before any
 * of them is first read. The design-time block and the factory both pass the shared Definition to
 * their base classes, so all sensor blocks reuse the same descriptor objects. At design time the
 * block watches its value-type property and flips the hidden flag on the resolution port, so that
 * port appears only for absolute readings.
 */
using System;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Holds only static readonly fields, so nothing can reassign them after the static constructor
    /// finishes.
    /// </summary>
    internal static class DaliLightSensorBlockDescriptor
    {
        /// <summary>
        /// Built last in the static constructor from the port and property arrays, because it needs
        /// every descriptor to exist first.
        /// </summary>
        public static readonly IBlockType Definition;

        /// <summary>
        /// Raw identifier strings, kept apart from the descriptors so other code can compare
        /// against a plain string.
        /// </summary>
        internal static readonly String ValueTypePropertyId;
        internal static readonly String ContinuousReadingPropertyId;

        internal static readonly String ValuePortId;
        internal static readonly String MinimumPortId;
        internal static readonly String MaximumPortId;
        internal static readonly String ResolutionPortId;
        internal static readonly String ReadingEventPortId;

        /// <summary>
        /// Value type defaults to Percent, and continuous reading defaults to true; both are
        /// readable at design time and at runtime.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<DaliLightSensorValueType> ValueTypeProperty;
        public static readonly BoolBlockPropertyDescriptor ContinuousReadingProperty;

        /// <summary>
        /// Three double outputs and one Int64 output; each is an active output port carrying
        /// exactly one element, since its minimum and maximum vector size are both 1.
        /// </summary>
        public static readonly DoublePortDescriptor ValueOutput;
        public static readonly DoublePortDescriptor MinimumOutput;
        public static readonly DoublePortDescriptor MaximumOutput;
        public static readonly Int64PortDescriptor ResolutionOutput;
        /// <summary>
        /// The reading event port is internal, unlike the public value ports.
        /// </summary>
        internal static readonly EventOutPortDescriptor ReadingEventOutput;

        static DaliLightSensorBlockDescriptor()
        {
            // Property and port identifiers are kept in fields so DaliLightSensorDesignTimeBlock can match them in
            // OnPropertyChanged.
            ValueTypePropertyId = OPS.K(129146); ContinuousReadingPropertyId = OPS.K(123398);

            // These assignments must come before the descriptor constructors below, which take the
            // identifiers as arguments; if they were moved later, those descriptors would be built
            // with null identifiers.
            ValuePortId = OPS.K(129171); MinimumPortId = OPS.K(123526); MaximumPortId = OPS.K(123549); ResolutionPortId = OPS.K(123572); ReadingEventPortId = OPS.K(123599);
   
            // Shares display-name key 23394 with ValueOutput.
            ValueTypeProperty = new EnumBlockPropertyDescriptor<DaliLightSensorValueType>(
                identifier: ValueTypePropertyId,
                displayName: OPS.K(23394),
                value: DaliLightSensorValueType.Percent,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: OPS.K(55902));
            ContinuousReadingProperty = new BoolBlockPropertyDescriptor(
                identifier: ContinuousReadingPropertyId,
                displayName: OPS.K(123756),
                value: true,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: OPS.K(129192));
            
            ValueOutput = new DoublePortDescriptor(
                identifier: ValuePortId,
                displayName: OPS.K(23394),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            MinimumOutput = new DoublePortDescriptor(
                identifier: MinimumPortId,
                displayName: OPS.K(124071),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            MaximumOutput = new DoublePortDescriptor(
                identifier: MaximumPortId,
                displayName: OPS.K(124090),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            ResolutionOutput = new Int64PortDescriptor(
                identifier: ResolutionPortId,
                displayName: OPS.K(124109),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            // The event port takes no direction, mode or vector-size arguments, only an
            // identifier, a display name and a category.
            ReadingEventOutput = new EventOutPortDescriptor(
                identifier: ReadingEventPortId,
                displayName: OPS.K(124130),
                category: null);

            // Each of the four value ports gets the same two attributes: schedule the block on
            // resume after a pause, and unqueued input values. ReadingEventOutput gets neither.
            ValueOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            ValueOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            
            MinimumOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            MinimumOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            
            MaximumOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            MaximumOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());

            ResolutionOutput.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            ResolutionOutput.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // ResolutionOutput starts hidden; DaliLightSensorDesignTimeBlock shows it only while the value type is Absolute.
            ResolutionOutput.AddAttributes(new PortHiddenAttribute(true));


            BlockPropertyDescriptor[] blockProperties = {
                ValueTypeProperty,
                ContinuousReadingProperty
            };

            IPortDescriptor[] ports =
            {
                ValueOutput,
                MinimumOutput,
                MaximumOutput,
                ResolutionOutput,
                ReadingEventOutput
            };

            // Passing null for interchangeable inputs gives this block type none, and values are
            // not fetched and propagated when a connection is made.
            Definition = new BlockType(
                identifier: OPS.K(129606),
                displayName: OPS.K(129637),
                fetchAndPropagatePortValuesOnConnect: false,
                ports: ports,
                properties: blockProperties,
                interchangableInputs: null);
        }
    }

    /// <summary>
    /// Design-time block of type DaliLightSensorBlockDescriptor.Definition bound to one target; the only behaviour added is toggling
    /// ResolutionOutput.
    /// </summary>
    internal sealed class DaliLightSensorDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Every instance is created with the shared Definition, so
        /// GetPort(DaliLightSensorBlockDescriptor.ResolutionOutput) in OnPropertyChanged can find
        /// this block's port by that descriptor.
        /// </summary>
        public DaliLightSensorDesignTimeBlock(IDesignTimeWorkflowModel workflowModel,
            string target,
            string displayName,
            double positionX, double positionY,
            Guid tabView,
            Guid blockId,
            WorkflowScheduleModes scheduleMode,
            Guid scheduleInstance)
            : base(
                  workflowModel,
                  DaliLightSensorBlockDescriptor.Definition,
                  target,
                  displayName,
                  positionX, positionY,
                  tabView,
                  blockId,
                  scheduleMode,
                  scheduleInstance,
                  80)
        {
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The base handling runs first, and only then is the port visibility adjusted.
            base.OnPropertyChanged(property);

            // Compared by identifier, so any property sharing ValueTypePropertyId's identifier also toggles the
            // port.
            if (property.Identifier == DaliLightSensorBlockDescriptor.ValueTypePropertyId)
            {
                // A null value casts to a null valueType, which is not Absolute, so the port
                // becomes hidden. For example, Absolute gives visible true and Hidden false, while
                // Percent gives visible false and Hidden true.
                DaliLightSensorValueType? valueType = (DaliLightSensorValueType?)property?.Value;
                var visible = valueType == DaliLightSensorValueType.Absolute;
                // The cast assumes the port already carries a PortHiddenAttribute, which the
                // static constructor adds to ResolutionOutput.
                var portAttribute = GetPort(DaliLightSensorBlockDescriptor.ResolutionOutput).GetAttribute(PortHiddenAttribute.AttributeID);
                ((PortHiddenAttribute)portAttribute).Hidden = !visible;
            }
        }
    }


    /// <summary>
    /// Factory for light sensor blocks; it hands the shared Definition and one static
    /// HierarchyElement to DeviceTargetBlockFactory.
    /// </summary>
    internal sealed class DaliLightSensorDesignTimeBlockFactory : DeviceTargetBlockFactory
    {
        /// <summary>
        /// One static instance is shared by every factory and passed to the base constructor.
        /// </summary>
        private static readonly HierarchyElement empty = new HierarchyElement(
             OPS.K(122427),
             OPS.K(129672),
             90,
             4,
             string.Empty,
             OPS.K(129697),
             true,
             true,
             false);

        public DaliLightSensorDesignTimeBlockFactory(
            Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager devicesManager,
            SympholightCore.ShowManagement.Persistence.WorkflowModel.WorkflowModelReferenceObserver deviceModelProvider,
            System.Collections.Generic.IEnumerable<Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType> supportedDevices,
            IDesignTimeWorkflowModel workflowModel,
            Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget)
            : base(
                DaliLightSensorBlockDescriptor.Definition,
                devicesManager,
                deviceModelProvider,
                supportedDevices,
                workflowModel,
                synchronizationTarget,
                empty)
        {
        }

        /// <summary>
        /// Creates a DaliLightSensorDesignTimeBlock for the given target, taking its display name from N(target).
        /// </summary>
        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel workflowModel, string target, double positionX, double positionY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) => new DaliLightSensorDesignTimeBlock(workflowModel, target, this.GetTargetDisplayName(target), positionX, positionY, tabView, blockId, scheduleMode, scheduleInstance);
    }
}
