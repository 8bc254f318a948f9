using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    /// <summary>
    /// Describes the ActionPad content block (EQB): its page id input (a property, or a port) selects
    /// the page of its ActionPad with that id, its four events go to the first, previous, next and
    /// last page. The type, port and property ids are this tree's own.
    /// </summary>
    internal static class ITB
    {
        /// <summary>The block type.</summary>
        public static readonly IBlockType H;

        /// <summary>The page id input.</summary>
        public static readonly InterchangeableInputDescriptor bfx;

        /// <summary>The first, previous, next and last page events.</summary>
        public static readonly EventInPortDescriptor bfw;
        public static readonly EventInPortDescriptor E;
        public static readonly EventInPortDescriptor I;
        public static readonly EventInPortDescriptor K;

        static ITB()
        {
            bfw = new EventInPortDescriptor("FirstPage", "First page");
            E = new EventInPortDescriptor("PreviousPage", "Previous page");
            I = new EventInPortDescriptor("NextPage", "Next page");
            K = new EventInPortDescriptor("LastPage", "Last page");
            bfx = new InterchangeableInputDescriptor(
                new StringPortDescriptor("PageId", "Page id", PortDirection.In, AllowedPortModes.Passive),
                new StringBlockPropertyDescriptor("PageId", "Page id", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Page id"),
                InterchangeableInputType.Property);
            bfx.PortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());

            H = new BlockType("ApContentBlock", "ActionPad", true,
                new IPortDescriptor[] { bfw, E, I, K },
                new BlockPropertyDescriptor[0],
                new[] { bfx });
        }
    }
}
