/*
 * Builds the static type of a block with one active Int64 output port and one event output port
 * (PortEvent), once, in the static constructor. Type exposes it and declares no block properties.
 */
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System.Collections.Generic;

namespace A
{
    internal static partial class Int64EventBlock
    {
        public static readonly IBlockType Type;
        public static readonly EventOutPortDescriptor PortEvent;

        static Int64EventBlock()
        {
            ud = new Int64PortDescriptor(EHC.H(29313), EHC.H(29354), PortDirection.Out, AllowedPortModes.Active, null);
            PortEvent = new EventOutPortDescriptor(EHC.H(29373), EHC.H(29412));
            // The Int64 output is marked to push its value again when a paused workflow resumes.
            ud.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
            IPortDescriptor[] propertyDescriptors = new IPortDescriptor[2]
            {
        ud,
        PortEvent
            };
            Type = new BlockType(EHC.H(29455), EHC.H(29520), false, propertyDescriptors, (IList<BlockPropertyDescriptor>)null);
        }
    }
}
