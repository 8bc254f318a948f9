using A;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    /// <summary>
    /// Static type for the data-type-any block, the logger. It has two shared ports, a passive string
    /// value input, a text output, one flag property and two inputs that can be either a port or a
    /// property.
    /// </summary>
    internal static class DataTypeAnyBlockType
    {
        public static readonly IBlockType Type;
        /// <summary>
        /// The port and the property use the same name, so the input can switch between them. It
        /// starts out as the property.
        /// </summary>
        public static readonly InterchangeableInputDescriptor TextInput = new InterchangeableInputDescriptor(new StringPortDescriptor(EHC.H(105067), EHC.H(105067), PortDirection.In, AllowedPortModes.Active), new StringBlockPropertyDescriptor(EHC.H(105067), EHC.H(105067), EHC.H(105082), WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(105099)), InterchangeableInputType.Property);
        /// <summary>
        /// Level is a string port but an enum property, and the property defaults to
        /// LogLevel.Message.
        /// </summary>
        public static readonly InterchangeableInputDescriptor LevelInput = new InterchangeableInputDescriptor(new StringPortDescriptor(EHC.H(54502), EHC.H(54502), PortDirection.In, AllowedPortModes.Active), new EnumBlockPropertyDescriptor<LogLevel>(EHC.H(54502), EHC.H(54502), LogLevel.Message, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(105233)), InterchangeableInputType.Property);
        private static readonly IPortDescriptor valuePort = new StringPortDescriptor(EHC.H(105276), EHC.H(105276), PortDirection.In, AllowedPortModes.Passive);
        /// <summary>
        /// The logger's runtime passes the text it wrote on here.
        /// </summary>
        public static readonly StringPortDescriptor DataOut = new StringPortDescriptor("DataOut", "Data out", PortDirection.Out, AllowedPortModes.Active);
        public static readonly BoolBlockPropertyDescriptor FlagProperty = new BoolBlockPropertyDescriptor(EHC.H(1115), EHC.H(1115), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(105291), EHC.H(105475));

        /// <summary>
        /// Runs after the field initialisers above, so every descriptor is set before Type is
        /// built.
        /// </summary>
        static DataTypeAnyBlockType()
        {
            Type = new BlockType(EHC.H(105504), EHC.H(105519), false, new IPortDescriptor[] { BoolPortDescriptors.xn, BoolPortDescriptors.xo, valuePort, DataOut },
                new BlockPropertyDescriptor[] { FlagProperty }, new[] { TextInput, LevelInput });
        }
    }
}
