/*
 * Defines the toggle block type: one bool state output, one event input, two event outputs and one
 * bool property, built once in the static constructor and exposed as static fields for the toggle
 * factory and design-time block. Every descriptor must be assigned before Type, whose constructor
 * receives them in arrays.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Point = System.Windows.Point;

namespace A
{
    internal static partial class ToggleBlockDefinition
    {
        public static readonly IBlockType Type;
        public static readonly EventInPortDescriptor InputEventPort;
        public static readonly EventOutPortDescriptor FirstOutputEventPort;
        public static readonly EventOutPortDescriptor SecondOutputEventPort;
        public static readonly BoolBlockPropertyDescriptor BoolProperty;
        // The state output.
        public static readonly BoolPortDescriptor aff;
        static ToggleBlockDefinition()
        {
            // Allows only the active port mode and passes null as its fifth argument; its first
            // two arguments use the same key.
            aff = new BoolPortDescriptor(OPS.K(75729), OPS.K(75729), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            InputEventPort = new EventInPortDescriptor(OPS.K(57564), OPS.K(100951), null);
            FirstOutputEventPort = new EventOutPortDescriptor(OPS.K(89010), OPS.K(100964), null);
            SecondOutputEventPort = new EventOutPortDescriptor(OPS.K(89029), OPS.K(100979), null);
            // Defaults to false and is readable at design time and runtime.
            BoolProperty = new BoolBlockPropertyDescriptor(OPS.K(63680), OPS.K(63705), false, global::SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(100996), null, Array.Empty<IBlockDataType>());
            // The state output is listed ahead of the three event ports.
            var descriptors = new IPortDescriptor[]
                {
                    ToggleBlockDefinition.aff, InputEventPort, FirstOutputEventPort, ToggleBlockDefinition.SecondOutputEventPort
                };
            var propertyDescriptors = new BlockPropertyDescriptor[]
                {
                    BoolProperty
                };
            // The third argument is true here, while the UDP and constant definitions pass false;
            // the second argument uses the same key as the input event port's second argument.
            Type = new BlockType(OPS.K(101200), OPS.K(100951), true, (IList<IPortDescriptor>)descriptors, (IList<BlockPropertyDescriptor>)propertyDescriptors, (IList<InterchangeableInputDescriptor>)null);
        }
    }
}
