using System;

using SympholightCore.DaliSL;
using Torverex.Devices.Arrangement;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Design-time block factory for dynamically generated Luminaire blocks.
/// </summary>
internal sealed class DesignTimeLuminaireGeneratingBlockFactory : DesignTimeBlockFactory
{
    /// <summary>
    /// The layout model that contains the current devices manager.
    /// </summary>
    private readonly LayoutModel layoutModel;

    /// <summary>
    /// The external DALI manager for sending commands.
    /// </summary>
    private readonly ExternalDaliManager externalDaliManager;

    /// <summary>
    /// The factory to use for creation of generated blocks.
    /// </summary>
    private readonly DesignTimeLuminaireGeneratingBlockFactoryFactory factory;

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignTimeLuminaireGeneratingBlockFactory"/> class.
    /// </summary>
    /// <param name="layoutModel">The layout model that contains the current devices manager.</param>
    /// <param name="externalDaliManager">The external DALI manager for sending commands.</param>
    /// <param name="factory">The factory to use for creation of generated blocks.</param>
    public DesignTimeLuminaireGeneratingBlockFactory(LayoutModel layoutModel, ExternalDaliManager externalDaliManager, DesignTimeLuminaireGeneratingBlockFactoryFactory factory)
        : base(Resources.DynamicBlocksBlockNameTableItem, DisplayHierarchy)
    {
        // Both the layout model and the DALI manager are required, so a missing one fails here at
        // construction and not later when a block is created. The nested factory is stored without
        // a check and may be null.
        if (layoutModel == null)
        {
            throw new ArgumentNullException(nameof(layoutModel));
        }
        if (externalDaliManager == null)
        {
            throw new ArgumentNullException(nameof(externalDaliManager));
        }
        this.layoutModel = layoutModel;
        this.externalDaliManager = externalDaliManager;
        this.factory = factory;
    }

    /// <inheritdoc />
    public override bool CreatesInstanceBasedBlocks => false;

    /// <summary>
    /// Creates a new DALI luminaire source block.
    /// </summary>
    /// <param name="workflowModel">The workflow model to which the block belongs.</param>
    /// <param name="trackName">The observable track name.</param>
    /// <param name="x">The 1-based X position of the blocks center point in its track.</param>
    /// <param name="y">The 1-based Y position of the blocks center point in its track.</param>
    /// <param name="trackId">The unique identifier of the track.</param>
    /// <param name="blockId">The unique identifier of the block.</param>
    /// <param name="scheduleMode">The call mode for block execution.</param>
    /// <param name="targetId">The unique identifier of the luminaire as addressed to Gateway Server.</param>
    /// <returns>The newly-created design tiem luminaire generating block.</returns>
    internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string trackName, double x, double y, Guid trackId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid targetId)
    {
        // Every block created here gets this factory's layout model, DALI manager and nested
        // factory. The track name parameter is not passed on to the block.
        return new DesignTimeSmartLuminaireBlock(workflowModel, x, y, trackId, blockId, scheduleMode, targetId, this.layoutModel, this.externalDaliManager, this.factory);
    }

    /// <summary>
    /// This is a static field initializer. It runs before the constructor and is passed to the base
    /// constructor, so it must not depend on instance state. The numbers 90 and 12 follow the same
    /// pattern as the sibling factories, which use 6, 8 and 10 in the second position.
    /// </summary>
    private static readonly HierarchyElement DisplayHierarchy = new HierarchyElement(
        BlockNameHierarchy, // fully qualified base name
        SmartBlocksConstants.BlockName, // display name
        90, 12, string.Empty,
        SmartBlocksConstants.UiCategoryName, // description
        true, true, false);
}
