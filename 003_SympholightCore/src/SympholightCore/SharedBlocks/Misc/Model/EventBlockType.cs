/*
 * Describes the event block type: two ports taken from JNE, a passive Int64 value input, six event
 * inputs, no plain properties and two option inputs. Static field initialisers run before the
 * static constructor, so every descriptor exists by the time Type is built from them.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal static class EventBlockType
    {
        public static readonly IBlockType Type;
        /// <summary>
        /// In Type these inputs are listed after the value input, in declaration order from first
        /// to sixth.
        /// </summary>
        public static readonly EventInPortDescriptor FirstEventInput = new EventInPortDescriptor(EHC.H(30396), EHC.H(30396));
        public static readonly EventInPortDescriptor SecondEventInput = new EventInPortDescriptor(EHC.H(30407), EHC.H(30407));
        public static readonly EventInPortDescriptor ThirdEventInput = new EventInPortDescriptor(EHC.H(30418), EHC.H(30418));
        public static readonly EventInPortDescriptor FourthEventInput = new EventInPortDescriptor(EHC.H(30431), EHC.H(30431));
        public static readonly EventInPortDescriptor FifthEventInput = new EventInPortDescriptor(EHC.H(105928), EHC.H(105928));
        public static readonly EventInPortDescriptor SixthEventInput = new EventInPortDescriptor(EHC.H(105937), EHC.H(105946));
        /// <summary>
        /// Each option input is a passive bool port paired with a bool property defaulting to
        /// false. InterchangeableInputType.Property makes the property form the starting one, and
        /// both options share the same final text argument.
        /// </summary>
        public static readonly InterchangeableInputDescriptor FirstOptionInput = new InterchangeableInputDescriptor(new BoolPortDescriptor(EHC.H(105963), EHC.H(106012), PortDirection.In, AllowedPortModes.Passive), new BoolBlockPropertyDescriptor(EHC.H(105963), EHC.H(106012), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(106067), EHC.H(106209)), InterchangeableInputType.Property);
        public static readonly InterchangeableInputDescriptor SecondOptionInput = new InterchangeableInputDescriptor(new BoolPortDescriptor(EHC.H(106246), EHC.H(106275), PortDirection.In, AllowedPortModes.Passive), new BoolBlockPropertyDescriptor(EHC.H(106246), EHC.H(106275), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(106308), EHC.H(106209)), InterchangeableInputType.Property);
        private static readonly IPortDescriptor valuePort = new Int64PortDescriptor(EHC.H(13311), EHC.H(13311), PortDirection.In, AllowedPortModes.Passive);

        static EventBlockType()
        {
            Type = new BlockType(EHC.H(106435), EHC.H(29976), false, new IPortDescriptor[] { JNE.aev, JNE.aew, valuePort, FirstEventInput, SecondEventInput, ThirdEventInput, FourthEventInput, FifthEventInput, SixthEventInput }, new BlockPropertyDescriptor[0], new[] { FirstOptionInput, SecondOptionInput });
        }
    }
}
