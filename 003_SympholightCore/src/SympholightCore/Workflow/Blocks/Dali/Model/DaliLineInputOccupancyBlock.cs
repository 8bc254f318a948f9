/*
 * Holds the port names, port descriptors and block type for the DALI line input occupancy block as
 * static read-only fields, all assigned once in the static constructor. The block has five event
 * output ports and seven Boolean state ports, each Boolean port fixed to PortDirection.Out and
 * AllowedPortModes.Active. They sit behind the four target ports shared from
 * TargetBasedBlockTypes. Names are assigned before the descriptors that take them, and
 * BlockDefinition is built last from the finished arrays, so the first read of any field runs the
 * whole constructor.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    internal static partial class DaliLineInputOccupancyBlock
    {
        /// <summary>
        /// Port names; each one is passed as the first argument of exactly one descriptor below.
        /// </summary>
        internal static readonly string MovementEventPortName;
        internal static readonly string OccupiedEventPortName;
        internal static readonly string VacantEventPortName;
        internal static readonly string RepeatEventPortName;
        internal static readonly string OfflineEventPortName;
        internal static readonly string OccupiedStatePortName;
        internal static readonly string VacantStatePortName;
        internal static readonly string OnlineStatePortName;
        internal static readonly string OfflineStatePortName;
        internal static readonly string MovementStatePortName;
        internal static readonly string ErrorStatePortName;
        internal static readonly string WarningStatePortName;
        /// <summary>
        /// Block type read by DaliLineInputOccupancyDesignTimeBlockFactory for its base constructor
        /// and passed to every block it creates.
        /// </summary>
        internal static readonly IBlockType BlockDefinition;
        internal static readonly EventOutPortDescriptor MovementEventPort;
        internal static readonly EventOutPortDescriptor OccupiedEventPort;
        internal static readonly EventOutPortDescriptor VacantEventPort;
        internal static readonly EventOutPortDescriptor RepeatEventPort;
        internal static readonly EventOutPortDescriptor OfflineEventPort;
        internal static readonly BoolPortDescriptor OccupiedStatePort;
        internal static readonly BoolPortDescriptor VacantStatePort;
        internal static readonly BoolPortDescriptor OnlineStatePort;
        internal static readonly BoolPortDescriptor OfflineStatePort;
        internal static readonly BoolPortDescriptor MovementStatePort;
        internal static readonly BoolPortDescriptor ErrorStatePort;
        internal static readonly BoolPortDescriptor WarningStatePort;

        /// <summary>
        /// Runs once, before the first access to any static field of the class; if it throws, the
        /// type stays unusable for the rest of the process.
        /// </summary>
        static DaliLineInputOccupancyBlock() {
            MovementEventPortName = OPS.K(133387);
            OccupiedEventPortName = OPS.K(133424);
            VacantEventPortName = OPS.K(133457);
            RepeatEventPortName = OPS.K(133486);
            OfflineEventPortName = OPS.K(133525);
            OccupiedStatePortName = OPS.K(133558);
            VacantStatePortName = OPS.K(133581);
            OnlineStatePortName = OPS.K(133600);
            OfflineStatePortName = OPS.K(133629);
            MovementStatePortName = OPS.K(133652);
            ErrorStatePortName = OPS.K(133685);
            WarningStatePortName = OPS.K(133720);
            MovementEventPort = new EventOutPortDescriptor(MovementEventPortName, OPS.K(133755));
            OccupiedEventPort = new EventOutPortDescriptor(OccupiedEventPortName, OPS.K(133778));
            VacantEventPort = new EventOutPortDescriptor(VacantEventPortName, OPS.K(133795));
            RepeatEventPort = new EventOutPortDescriptor(RepeatEventPortName, OPS.K(133808));
            OfflineEventPort = new EventOutPortDescriptor(OfflineEventPortName, OPS.K(133821));
            // Occupied, Vacant and Offline state ports reuse the same second argument as the event
            // ports of the same name above.
            OccupiedStatePort = new BoolPortDescriptor(OccupiedStatePortName, OPS.K(133778), PortDirection.Out, AllowedPortModes.Active);
            VacantStatePort = new BoolPortDescriptor(VacantStatePortName, OPS.K(133795), PortDirection.Out, AllowedPortModes.Active);
            OnlineStatePort = new BoolPortDescriptor(OnlineStatePortName, OPS.K(133838), PortDirection.Out, AllowedPortModes.Active);
            OfflineStatePort = new BoolPortDescriptor(OfflineStatePortName, OPS.K(133821), PortDirection.Out, AllowedPortModes.Active);
            MovementStatePort = new BoolPortDescriptor(MovementStatePortName, OPS.K(133863), PortDirection.Out, AllowedPortModes.Active);
            ErrorStatePort = new BoolPortDescriptor(ErrorStatePortName, OPS.K(133892), PortDirection.Out, AllowedPortModes.Active);
            WarningStatePort = new BoolPortDescriptor(WarningStatePortName, OPS.K(133923), PortDirection.Out, AllowedPortModes.Active);
            // This array order is what BlockType receives: the four shared target ports first,
            // then the event ports, then the state ports.
            var ports = new PortDescriptor[] {
                TargetBasedBlockTypes.TargetIdPort,
                TargetBasedBlockTypes.TargetNamePort,
                TargetBasedBlockTypes.HealthPort,
                TargetBasedBlockTypes.HealthMessagePort,
                MovementEventPort,
                OccupiedEventPort,
                VacantEventPort,
                RepeatEventPort,
                OfflineEventPort,
                OccupiedStatePort,
                VacantStatePort,
                OnlineStatePort,
                OfflineStatePort,
                MovementStatePort,
                ErrorStatePort,
                WarningStatePort
            };
            // The block has no configurable properties; an empty array is passed, not null.
            var properties = new BlockPropertyDescriptor[] {};
            // Target id and target name are the interchangeable inputs, matching TargetIdPort and
            // TargetNamePort at the head of the port list.
            var interchangeableInputs = new InterchangeableInputDescriptor[] {
                TargetBasedBlockTypes.TargetIdInput,
                TargetBasedBlockTypes.TargetNameInput
            };
            // Must remain the last assignment, because it captures the ports, properties and
            // inputs arrays built above.
            BlockDefinition = new BlockType(OPS.K(133954), OPS.K(133999), false, true, ports, properties, interchangeableInputs);
        }
    }
}
