/*
 * Builds, once per process in a static constructor, the descriptors that define a comparison
 * block: an Int64 index input, six event inputs, one Int64 and two string outputs, and two Boolean
 * inputs that can be either wired or set as properties. The ports, an empty property list and the
 * two interchangeable inputs are then combined into a single BlockType, exposed through Type. All
 * descriptors are assigned before Type is created, so the arrays it receives hold no unassigned
 * entries.
 */
using System;

using A;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal static partial class CompareBlock
    {
        #region Member Variables
        /// <summary>
        /// The Type of Block in the Workflow.
        /// </summary>
        public static readonly IBlockType Type;
        public static readonly EventInPortDescriptor FirstEventInput, SecondEventInput, ThirdEventInput, FourthEventInput, FifthEventInput, SixthEventInput;
        public static readonly InterchangeableInputDescriptor FalseInput;
        public static readonly InterchangeableInputDescriptor TrueInput;
        #endregion

        /// <summary>
        /// Order matters here: each descriptor must exist before the arrays below are filled. An
        /// array captures a field's current value, so assigning a descriptor afterwards would leave
        /// a null entry in the array.
        /// </summary>
        static CompareBlock()
        {
            IndexInputDescriptor = new Int64PortDescriptor(OPS.K(12354), OPS.K(12354), PortDirection.In, AllowedPortModes.Passive, null, 1, 1);

            FirstEventInput = new EventInPortDescriptor(OPS.K(19810), OPS.K(19810), null);
            SecondEventInput = new EventInPortDescriptor(OPS.K(19821), OPS.K(19821), null);
            ThirdEventInput = new EventInPortDescriptor(OPS.K(19832), OPS.K(19832), null);
            FourthEventInput = new EventInPortDescriptor(OPS.K(19845), OPS.K(19845), null);
            FifthEventInput = new EventInPortDescriptor(OPS.K(77480), OPS.K(77480), null);
            SixthEventInput = new EventInPortDescriptor(OPS.K(77489), OPS.K(77498), null);

            BallListPortGroupDescriptor = new Int64PortDescriptor(OPS.K(77515), OPS.K(12354), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            AgentMessagePortGroupDescriptor = new StringPortDescriptor(OPS.K(77566), OPS.K(74630), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            OtherMessagePortGroupDescriptor = new StringPortDescriptor(OPS.K(77623), OPS.K(77682), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);

            // Pairs a passive Boolean input port with a Boolean property that has the same name
            // and description keys and defaults to false. InterchangeableInputType.Property is
            // passed as the pair's selected form.
            FalseInput = new InterchangeableInputDescriptor(
                new BoolPortDescriptor(OPS.K(77707), OPS.K(77756), PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new BoolBlockPropertyDescriptor(OPS.K(77707), OPS.K(77756), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(77811), OPS.K(77953)),
                InterchangeableInputType.Property);

            TrueInput = new InterchangeableInputDescriptor(
                new BoolPortDescriptor(OPS.K(77990), OPS.K(78019), PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new BoolBlockPropertyDescriptor(OPS.K(77990), OPS.K(78019), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(78052), OPS.K(77953)),
                InterchangeableInputType.Property);

            // Holds twelve entries in this order: the two FXM entries, the index input, the six
            // event inputs and the three outputs.
            IPortDescriptor[] ports = new IPortDescriptor[]
                {
                    FXM.xn,
                    FXM.xo,
                    IndexInputDescriptor,
                    FirstEventInput,
                    SecondEventInput,
                    ThirdEventInput,
                    FourthEventInput,
                    FifthEventInput,
                    SixthEventInput,
                    BallListPortGroupDescriptor,
                    AgentMessagePortGroupDescriptor,
                    OtherMessagePortGroupDescriptor,
                };

            // Left empty, because the only values settable as properties come through the two
            // interchangeable inputs.
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
            {
            };

            InterchangeableInputDescriptor[] inputs = new InterchangeableInputDescriptor[]
            {
                FalseInput,
                TrueInput
            };

            Type = new BlockType(OPS.K(78179),
                "Title",
                false,
                ports,
                properties,
                inputs);
        }
    }
}
