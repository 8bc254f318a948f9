using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Workflow.Model;

/// <summary>
/// Design-time block factory for luminaire level blocks.
/// </summary>
internal sealed class DesignTimeLuminaireLevelBlockFactory : DeviceTargetBlockFactory
{
    /// <summary>
    /// These display settings place the level factory under the same base hierarchy as the other
    /// luminaire factories, with 10 in the second position.
    /// </summary>
    private static readonly HierarchyElement DisplayHierarchy = new HierarchyElement(
        BlockNameHierarchy, // fully qualified base name
        SmartBlocksConstants.LevelBlockDescription, // display name
        90, 10, string.Empty,
        SmartBlocksConstants.LevelBlockTooltip, // description
        true, true, false);

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignTimeLuminaireLevelBlockFactory"/> class.
    /// </summary>
    /// <param name="devicesManager">The devices manager.</param>
    /// <param name="factory">The factory to use for creation of generated blocks.</param>
    /// <param name="deviceTypes">The device types the blocks can target.</param>
    /// <param name="workflowModel">The design-time workflow model.</param>
    /// <param name="synchronizationTarget">The synchronization target.</param>
    public DesignTimeLuminaireLevelBlockFactory(DevicesManager devicesManager, DesignTimeLuminaireGeneratingBlockFactoryFactory factory, IEnumerable<SystemDeviceType> deviceTypes, IDesignTimeWorkflowModel workflowModel, ISynchronizationTarget synchronizationTarget)
        : base(LuminaireLevelBlockType.TypeInstance, devicesManager, factory, deviceTypes, workflowModel, synchronizationTarget, DisplayHierarchy)
    {
    }

    /// <inheritdoc />
    protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel workflowModel, string trackName, double x, double y, Guid trackId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid targetId)
    {
        // The block is built the same way as in the sibling factories, and the observable track
        // name is derived from the track name.
        return new DesignTimeLuminaireLevelBlock(workflowModel, trackName, this.GetObservableTrackName(trackName), x, y, trackId, blockId, scheduleMode, targetId);
    }
}
