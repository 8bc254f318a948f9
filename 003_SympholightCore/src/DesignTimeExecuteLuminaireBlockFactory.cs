using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Workflow.Model;

/// <summary>
/// Design-time block factory for DALI Luminaire Execute blocks.
/// </summary>
internal sealed class DesignTimeExecuteLuminaireBlockFactory : DeviceTargetBlockFactory
{
    /// <summary>
    /// These display settings are passed to the base factory together with the execute block type.
    /// The second number, 6, sets this factory apart from the level factory (10) and the presence
    /// factory (8).
    /// </summary>
    private static readonly HierarchyElement DisplayHierarchy = new HierarchyElement(
        BlockNameHierarchy, // fully qualified base name
        SmartBlocksConstants.BlockDescription, // display name
        90, 6, string.Empty,
        SmartBlocksConstants.ExecuteBlockTooltip, // description
        true, true, false);

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignTimeExecuteLuminaireBlockFactory"/> class.
    /// </summary>
    /// <param name="devicesManager">The devices manager.</param>
    /// <param name="factory">The factory to use for creation of generated blocks.</param>
    /// <param name="deviceTypes">The device types the blocks can target.</param>
    /// <param name="workflowModel">The design-time workflow model.</param>
    /// <param name="synchronizationTarget">The synchronization target.</param>
    public DesignTimeExecuteLuminaireBlockFactory(DevicesManager devicesManager, DesignTimeLuminaireGeneratingBlockFactoryFactory factory, IEnumerable<SystemDeviceType> deviceTypes, IDesignTimeWorkflowModel workflowModel, ISynchronizationTarget synchronizationTarget)
        : base(ExecuteLuminaireBlockType.TypeInstance, devicesManager, factory, deviceTypes, workflowModel, synchronizationTarget, DisplayHierarchy)
    {
    }

    /// <inheritdoc />
    protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel workflowModel, string trackName, double x, double y, Guid trackId, Guid blockId, WorkflowScheduleModes scheduleMode, Guid targetId)
    {
        // The observable track name comes from the base factory using the given track name, so the
        // block receives both names.
        return new DesignTimeExecuteLuminaireBlock(workflowModel, trackName, this.GetObservableTrackName(trackName), x, y, trackId, blockId, scheduleMode, targetId);
    }
}
