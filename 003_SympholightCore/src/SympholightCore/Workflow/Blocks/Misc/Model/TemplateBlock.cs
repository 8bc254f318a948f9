/*
 * Defines a block type with one property: a design-time-only boolean that defaults to false and is
 * hidden from the property grid. The static constructor builds that descriptor first and then
 * passes it to the block type in a list, so both fields are set before any member of the class is
 * used.
 */
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

public static class TemplateBlock
{
    public static readonly IBlockType Type;
    public static readonly BoolBlockPropertyDescriptor InstanceHasLocalChangesProperty;

    static TemplateBlock()
    {
        InstanceHasLocalChangesProperty = new BoolBlockPropertyDescriptor("instanceHadLocalChanges", "Instance had local changes", false, WorkflowPropertyAccess.DesignTimeOnly, "Instance of a Template Symbol had local changes when it was placed in the BlockData. The instance will have to be re-added to the Template Symbol after updating the Template Symbol if the instance is to keep the local changes");
        InstanceHasLocalChangesProperty.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
        // Built after the descriptor is created, so the list holds the initialised instance that
        // Type receives.
        List<BlockPropertyDescriptor> propertyDescriptors = new()
        {
            InstanceHasLocalChangesProperty
        };
        Type = new BlockType("ece07638-795b-43aa-b865-a8f6e736f048", "ece07638-795b-43aa-b865-a8f6e736f048", true, null, propertyDescriptors, null);
    }
}
