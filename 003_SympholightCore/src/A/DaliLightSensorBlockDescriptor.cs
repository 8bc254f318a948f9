using System;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal static class QSS
    {
        public static readonly IBlockType K;

        internal static readonly String axt;
        internal static readonly String D;

        internal static readonly String M;
        internal static readonly String S;
        internal static readonly String O;
        internal static readonly String J;
        internal static readonly String F;

        public static readonly EnumBlockPropertyDescriptor<DaliLightSensorValueType> axu;
        public static readonly BoolBlockPropertyDescriptor axv;

        public static readonly DoublePortDescriptor axw;
        public static readonly DoublePortDescriptor axx;
        public static readonly DoublePortDescriptor axy;
        public static readonly Int64PortDescriptor axz;
        internal static readonly EventOutPortDescriptor aya;

        static QSS()
        {
            // Property and port identifiers are kept in fields so LSS can match them in
            // OnPropertyChanged.
            axt = OPS.K(129146); D = OPS.K(123398);

            M = OPS.K(129171); S = OPS.K(123526); O = OPS.K(123549); J = OPS.K(123572); F = OPS.K(123599);
   
            axu = new EnumBlockPropertyDescriptor<DaliLightSensorValueType>(
                identifier: axt,
                displayName: OPS.K(23394),
                value: DaliLightSensorValueType.Percent,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: OPS.K(55902));
            axv = new BoolBlockPropertyDescriptor(
                identifier: D,
                displayName: OPS.K(123756),
                value: true,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: OPS.K(129192));
            
            axw = new DoublePortDescriptor(
                identifier: M,
                displayName: OPS.K(23394),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            axx = new DoublePortDescriptor(
                identifier: S,
                displayName: OPS.K(124071),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            axy = new DoublePortDescriptor(
                identifier: O,
                displayName: OPS.K(124090),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            axz = new Int64PortDescriptor(
                identifier: J,
                displayName: OPS.K(124109),
                direction: PortDirection.Out,
                portModes: AllowedPortModes.Active,
                category: null,
                minimumVectorSize: 1,
                maximumVectorSize: 1);
            aya = new EventOutPortDescriptor(
                identifier: F,
                displayName: OPS.K(124130),
                category: null);

            axw.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            axw.AddAttributes(new PortInputValuesUnqueuedAttribute());
            
            axx.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            axx.AddAttributes(new PortInputValuesUnqueuedAttribute());
            
            axy.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            axy.AddAttributes(new PortInputValuesUnqueuedAttribute());

            axz.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
            axz.AddAttributes(new PortInputValuesUnqueuedAttribute());
            // axz starts hidden; LSS shows it only while the value type is Absolute.
            axz.AddAttributes(new PortHiddenAttribute(true));


            // The order of these arrays is the order the block type is built with.
            BlockPropertyDescriptor[] blockProperties = {
                axu,
                axv
            };

            IPortDescriptor[] ports =
            {
                axw,
                axx,
                axy,
                axz,
                aya
            };

            // canWorkWithoutInputs is false although every port is an output.
            K = new BlockType(
                identifier: OPS.K(129606),
                displayName: OPS.K(129637),
                fetchAndPropagatePortValuesOnConnect: false,
                ports: ports,
                properties: blockProperties,
                interchangableInputs: null);
        }
    }

    /// <summary>
    /// Design-time block of type QSS.K bound to one target; the only behaviour added is toggling
    /// axz.
    /// </summary>
    internal sealed class LSS : TargetBasedDesignTimeBlock
    {
        public LSS(IDesignTimeWorkflowModel workflowModel,
            string target,
            string displayName,
            double positionX, double positionY,
            Guid id,
            Guid parentId,
            WorkflowScheduleModes scheduleModes,
            Guid associatedScript)
            : base(
                  workflowModel,
                  QSS.K,
                  target,
                  displayName,
                  positionX, positionY,
                  id,
                  parentId,
                  scheduleModes,
                  associatedScript,
                  80)
        {
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Compared by identifier, so any property sharing axt's identifier also toggles the
            // port.
            if (property.Identifier == QSS.axt)
            {
                // A missing value counts as not Absolute, so the port is hidden.
                DaliLightSensorValueType? valueType = (DaliLightSensorValueType?)property?.Value;
                var visible = valueType == DaliLightSensorValueType.Absolute;
                var portAttribute = GetPort(QSS.axz).GetAttribute(PortHiddenAttribute.AttributeID);
                ((PortHiddenAttribute)portAttribute).Hidden = !visible;
            }
        }
    }


    internal sealed class PSS : DeviceTargetBlockFactory
    {
        /// <summary>
        /// Shared by all instances and passed to the base constructor.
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

        public PSS(
            Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager devicesManager,
            SympholightCore.ShowManagement.Persistence.WorkflowModel.WorkflowModelReferenceObserver cfg,
            System.Collections.Generic.IEnumerable<Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType> supportedDevices,
            IDesignTimeWorkflowModel workflowModel,
            Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget)
            : base(
                QSS.K,
                devicesManager,
                cfg,
                supportedDevices,
                workflowModel,
                synchronizationTarget,
                empty)
        {
        }

        /// <summary>
        /// Creates an LSS for the given target, taking its display name from N(target).
        /// </summary>
        protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel workflowModel, string target, double positionX, double positionY, Guid id, Guid parentId, WorkflowScheduleModes scheduleModes, Guid associatedScript) => new LSS(workflowModel, target, this.GetTargetDisplayName(target), positionX, positionY, id, parentId, scheduleModes, associatedScript);
    }
}
