/*
 * Registers the SymplTrace controller block type for the design-time workflow model. The
 * type-information class passes the controller block's model type, the device services and a
 * static default appearance to its base. Its CreateBlock override builds a design-time block of
 * that type at the given position, with the given parent, id, schedule mode and target device.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow
{
  internal sealed class SymplTraceControllerTypeInformation : TargetBasedBlockTypeInformation
  {
    /// <summary>
    /// The base constructor gets _defaultAppearance. Static fields are set up before any instance
    /// constructor runs, so it is not null here even though it is declared below.
    /// </summary>
    public SymplTraceControllerTypeInformation(IDevicesManager devicesManager, IDevicesResolver devicesResolver, IEnumerable<ISystemDeviceType> supportedDeviceTypes, IDesignTimeWorkflowModel designTimeModel, ISynchronizationTarget synchronizationTarget)
      : base(model: Blocks.SymplTrace.Model.SymplTraceControllerBlock.Type, devicesManager: devicesManager, devicesResolver: devicesResolver, supportedDeviceTypes: supportedDeviceTypes, designTimeModel: designTimeModel, synchronizationTarget: synchronizationTarget, defaultAppearance: _defaultAppearance)
    { }

    /// <summary>
    /// One appearance object is shared by every instance. Its name, group and image come from OPS.K
    /// lookups, and its description is empty.
    /// </summary>
    private static readonly HierarchyElement _defaultAppearance = new HierarchyElement(
      name: OPS.K(17324), group: OPS.K(17281), minWidth: 100, maxWidth: 26, description: string.Empty,
      image: OPS.K(17337), showInWorkflows: true, showInDb: true, restrictedVersioning: false);



    /// <summary>
    /// The image URI is derived from the block name through GetImageResourceURI, so each created
    /// block's image follows the name it is given.
    /// </summary>
    protected override IDesignTimeBlock CreateBlock(IDesignTimeWorkflowModel designTimeModel, string name, double x, double y, Guid parentID, Guid id, WorkflowScheduleModes scheduleMode, Guid targetDeviceID)
    {
      return new SymplTraceControllerDesignTimeBlock(designTimeModel, name, GetImageResourceURI(name), x: x, y: y, parentID: parentID, id: id, scheduleMode: scheduleMode, targetDeviceID: targetDeviceID);
    }



  }

  internal sealed class SymplTraceControllerDesignTimeBlock : TargetBasedDesignTimeBlock
  {
    /// <summary>
    /// The block type is fixed to the controller block whatever the caller passes, and every such
    /// block gets a radius of 80.
    /// </summary>
    public SymplTraceControllerDesignTimeBlock(IDesignTimeWorkflowModel designTimeModel, string blockName, string imageBlockName, double x, double y, Guid parentID, Guid id, WorkflowScheduleModes scheduleMode, Guid targetDeviceID) : base(model: designTimeModel, type: Blocks.SymplTrace.Model.SymplTraceControllerBlock.Type, name: blockName, imageBlockName: imageBlockName, x: x, y: y, parentID: parentID, id: id, scheduleMode: scheduleMode, targetDeviceID: targetDeviceID, radius: 80d)
    { }
  }
}
