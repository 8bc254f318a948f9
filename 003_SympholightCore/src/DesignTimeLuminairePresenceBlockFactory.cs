using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Workflow.Model;

/// <summary>
/// Design-time block factory for luminaire presence blocks.
/// </summary>
internal sealed class DesignTimeLuminairePresenceBlockFactory : DeviceTargetBlockFactory
{
    /// <summary>
    /// The presence factory uses 8 as the second number, between the execute factory (6) and the
    /// level factory (10).
    /// </summary>
    private static readonly HierarchyElement DisplayHierarchy = new HierarchyElement(
        BlockNameHierarchy, // fully qualified base name
        SmartBlocksConstants.PresenceBlockDescription, // display name
        90, 8, string.Empty,
        SmartBlocksConstants.PresenceBlockTooltip, // description
        true, true, false);

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignTimeLuminairePresenceBlockFactory"/> class.
    /// </summary>
    /// <param name="devicesManager">The devices manager.</param>
    /// <param name="factory">The factory to use for creation of generated blocks.</param>
    /// <param name="deviceTypes">The device types the blocks can target.</param>
    /// <param name="workflowModel">The design-time workflow model.</param>
    /// <param name="synchronizationTarget">The synchronization target.</param>
    public DesignTimeLuminairePresenceBlockFactory(DevicesManager devicesManager, DesignTimeLuminaireGeneratingBlockFactoryFactory factory, IEnumerable<SystemDeviceType> deviceTypes, IDesignTimeWorkflowModel workflowModel, ISynchronizationTarget synchronizationTarget)
        : base(LuminairePresenceBlockType.TypeInstance, devicesManager, factory, deviceTypes, workflowModel, synchronizationTarget, DisplayHierarchy)
    {
    }

    /// <inheritdoc />
    protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel workflowModel, string trackName, double x, double y, Guid trackId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid targetId)
    {
        // The block is constructed the same way as the execute and level blocks, using this type's
        // shared instance.
        return new DesignTimeLuminairePresenceBlock(workflowModel, trackName, this.GetObservableTrackName(trackName), x, y, trackId, blockId, scheduleMode, targetId);
    }
}
