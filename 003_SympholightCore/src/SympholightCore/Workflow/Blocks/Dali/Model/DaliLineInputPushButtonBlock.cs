/*
 * Defines the port names, descriptors and block type for the DALI line input push-button block,
 * all built once in the static constructor. There are two Boolean state output ports and seven
 * event output ports, listed after the four target ports from TargetBasedBlockTypes. The block has
 * no properties and takes target id and name as interchangeable inputs. Unlike the occupancy
 * block, this is a public, non-static partial class whose instance constructor does nothing, so
 * all shared data sits in static fields.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public partial class DaliLineInputPushButtonBlock
    {
        internal static readonly string PressedStatePortName;
        internal static readonly string StuckStatePortName;
        internal static readonly string PressedPortName;
        internal static readonly string ReleasedPortName;
        internal static readonly string ShortPressPortName;
        internal static readonly string DoublePressPortName;
        internal static readonly string LongPressStartPortName;
        internal static readonly string LongPressRepeatPortName;
        internal static readonly string LongPressStopPortName;
        /// <summary>
        /// Read by DaliLineInputPushButtonDesignTimeBlockFactory for its base constructor and for
        /// every block it creates.
        /// </summary>
        internal static readonly IBlockType BlockDefinition;
        internal static readonly EventOutPortDescriptor PressedPort;
        internal static readonly EventOutPortDescriptor ReleasedPort;
        internal static readonly EventOutPortDescriptor ShortPressPort;
        internal static readonly EventOutPortDescriptor DoublePressPort;
        internal static readonly EventOutPortDescriptor LongPressStartPort;
        internal static readonly EventOutPortDescriptor LongPressRepeatPort;
        internal static readonly EventOutPortDescriptor LongPressStopPort;
        internal static readonly BoolPortDescriptor PressedStatePort;
        internal static readonly BoolPortDescriptor StuckStatePort;

        /// <summary>
        /// Names are set first because each descriptor below takes its name field; BlockDefinition
        /// comes last because it captures the finished arrays.
        /// </summary>
        static DaliLineInputPushButtonBlock() {
            PressedStatePortName = OPS.K(134321);
            StuckStatePortName = OPS.K(134356);
            PressedPortName = OPS.K(134389);
            ReleasedPortName = OPS.K(134426);
            ShortPressPortName = OPS.K(134465);
            DoublePressPortName = OPS.K(134510);
            LongPressStartPortName = OPS.K(134557);
            LongPressRepeatPortName = OPS.K(134600);
            LongPressStopPortName = OPS.K(134637);
            // Both state ports are output-only and limited to AllowedPortModes.Active.
            PressedStatePort = new BoolPortDescriptor(PressedStatePortName, OPS.K(134676), PortDirection.Out, AllowedPortModes.Active);
            StuckStatePort = new BoolPortDescriptor(StuckStatePortName, OPS.K(134707), PortDirection.Out, AllowedPortModes.Active);
            PressedPort = new EventOutPortDescriptor(PressedPortName, OPS.K(134736));
            ReleasedPort = new EventOutPortDescriptor(ReleasedPortName, OPS.K(117096));
            ShortPressPort = new EventOutPortDescriptor(ShortPressPortName, OPS.K(134757));
            DoublePressPort = new EventOutPortDescriptor(DoublePressPortName, OPS.K(134786));
            LongPressStartPort = new EventOutPortDescriptor(LongPressStartPortName, OPS.K(134817));
            LongPressRepeatPort = new EventOutPortDescriptor(LongPressRepeatPortName, OPS.K(134844));
            LongPressStopPort = new EventOutPortDescriptor(LongPressStopPortName, OPS.K(134865));
            // Stuck state comes before pressed state here, although pressed is assigned first;
            // BlockType receives this array order, not the assignment order.
            var ports = new PortDescriptor[] {
                TargetBasedBlockTypes.TargetIdPort,
                TargetBasedBlockTypes.TargetNamePort,
                TargetBasedBlockTypes.HealthPort,
                TargetBasedBlockTypes.HealthMessagePort,
                StuckStatePort,
                PressedStatePort,
                PressedPort,
                ReleasedPort,
                ShortPressPort,
                DoublePressPort,
                LongPressStartPort,
                LongPressRepeatPort,
                LongPressStopPort
            };
            var properties = new BlockPropertyDescriptor[] {};
            var interchangeableInputs = new InterchangeableInputDescriptor[] {
                TargetBasedBlockTypes.TargetIdInput,
                TargetBasedBlockTypes.TargetNameInput
            };
            // Same argument shape as the occupancy block: two identifiers, false, true, then the
            // ports, the empty properties and the interchangeable inputs.
            BlockDefinition = new BlockType(OPS.K(134888), OPS.K(134935), false, true, ports, properties, interchangeableInputs);
        }

        /// <summary>
        /// Creating an instance runs the static constructor first if it has not yet run, but sets
        /// no state of its own.
        /// </summary>
        public DaliLineInputPushButtonBlock() {
        }
    }
}
