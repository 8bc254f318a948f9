/*
 * Describes a block type: identifier, display name, two behaviour flags, and descriptors for its
 * ports, properties and interchangeable inputs.
 */
using System.Collections.ObjectModel;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Represents a specific type of block.
    /// </summary>
    public interface IBlockType
    {
        string Identifier { get; }
        string DisplayName { get; }
        bool AllowsMultipleInstancesPerTarget { get; }
        bool FetchAndPropagatePortValuesOnConnect { get; }

        /// <summary>
        /// ReadOnlyCollection wraps a list, so callers cannot add or remove descriptors through it.
        /// </summary>
        ReadOnlyCollection<IPortDescriptor> Ports { get; }
        ReadOnlyCollection<BlockPropertyDescriptor> Properties { get; }
        ReadOnlyCollection<InterchangeableInputDescriptor> InterchangeableInputs { get; }
    }
}
