using System.Globalization;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// Block type and descriptors of the RDM command block, shared by its design-time block
    /// (A.PersistentRdmCommandBlock) and its runtime block (RdmPersistentCommandBlock). The inputs
    /// of the chosen command template are named PropertyIdBase followed by their index from 1.
    /// </summary>
    internal static class RdmPersistentCommandBlockDescriptors
    {
        public static readonly string PropertyIdBase = A.OPS.K(46539);

        public static readonly GuidDescriptionPairBlockPropertyDescriptor CommandLibraryDescriptor =
            new GuidDescriptionPairBlockPropertyDescriptor("CommandLibrary", "CommandLibrary", null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty);

        public static readonly GuidDescriptionPairBlockPropertyDescriptor CommandDescriptor =
            new GuidDescriptionPairBlockPropertyDescriptor("Command", "Command", null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty);

        /// <summary>
        /// The built command goes out here, to the command input of the RDM sender.
        /// </summary>
        public static readonly ObjectPortDescriptor ResponseDescriptor =
            new ObjectPortDescriptor("Response", "Response", PortDirection.Out);

        public static readonly IBlockType ManufacturedBlockType = new A.TriggerPortBlockType("RdmPersistentCommand", "RdmPersistentCommand", true,
            new IPortDescriptor[] { ResponseDescriptor }, new BlockPropertyDescriptor[] { CommandLibraryDescriptor, CommandDescriptor });

        /// <summary>
        /// Identifier of the input of the template item at index (from 1).
        /// </summary>
        public static string PropertyId(string propertyIdBase, int index)
        {
            return propertyIdBase + index.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Index of an input from its identifier; -1 when the identifier is not one of them.
        /// </summary>
        public static int PropertyIdToIndex(string id)
        {
            int index;
            if (id == null || !id.StartsWith(PropertyIdBase, System.StringComparison.Ordinal)
                || !int.TryParse(id.Substring(PropertyIdBase.Length), NumberStyles.None, CultureInfo.InvariantCulture, out index))
            {
                return -1;
            }
            return index;
        }
    }
}
