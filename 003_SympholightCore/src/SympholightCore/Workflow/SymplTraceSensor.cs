/*
 * Registers the SymplTrace sensor block type for the design-time workflow model. The
 * type-information class passes the sensor block's model type, the device services and a static
 * default appearance to its base. Its CreateBlock override builds a
 * SymplTraceSensorControllerDesignTimeBlock at the requested position, with the given parent, id,
 * schedule mode and target device.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Contracts.Internal.Threading;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow
{
  internal sealed class SymplTraceSensorTypeInformation : TargetBasedBlockTypeInformation
  {
    /// <summary>
    /// The base constructor gets _defaultAppearance. Static fields are set up before any instance
    /// constructor runs, so it is not null here even though it is declared below.
    /// </summary>
    public SymplTraceSensorTypeInformation(IDevicesManager devicesManager, IDevicesResolver devicesResolver, IEnumerable<ISystemDeviceType> supportedDeviceTypes, IDesignTimeWorkflowModel designTimeModel, ISynchronizationTarget synchronizationTarget)
      : base(model: Blocks.SymplTrace.Model.SymplTraceSensorBlock.Type, devicesManager: devicesManager, devicesResolver: devicesResolver, supportedDeviceTypes: supportedDeviceTypes, designTimeModel: designTimeModel, synchronizationTarget: synchronizationTarget, defaultAppearance: _defaultAppearance)
    { }

    /// <summary>
    /// One appearance object is shared by every instance. Its name, group and image come from OPS.K
    /// lookups, and its description is empty.
    /// </summary>
    private static readonly HierarchyElement _defaultAppearance = new HierarchyElement(
      name: OPS.K(17324), group: OPS.K(18063), minWidth: 100, maxWidth: 28, description: string.Empty,
      image: OPS.K(18098), showInWorkflows: true, showInDb: true, restrictedVersioning: false);

    /// <summary>
    /// The image URI is derived from the block name through GetImageResourceURI, so each created
    /// block's image follows the name it is given.
    /// </summary>
    protected override IDesignTimeBlock CreateBlock(IDesignTimeWorkflowModel designTimeModel, string name, double x, double y, Guid parentID, Guid id, WorkflowScheduleModes scheduleMode, Guid targetDeviceID)
    {
      return new SymplTraceSensorControllerDesignTimeBlock(designTimeModel, name, GetImageResourceURI(name), x: x, y: y, parentID: parentID, id: id, scheduleMode: scheduleMode, targetDeviceID: targetDeviceID);
    }

    
  }

  internal sealed class SymplTraceSensorControllerDesignTimeBlock : TargetBasedDesignTimeBlock
  {
    /// <summary>
    /// Despite the class name, the block type passed to the base is the sensor block, and every
    /// such block gets a radius of 80.
    /// </summary>
    public SymplTraceSensorControllerDesignTimeBlock(IDesignTimeWorkflowModel designTimeModel, string blockName, string imageBlockName, double x, double y, Guid parentID, Guid id, WorkflowScheduleModes scheduleMode, Guid targetDeviceID) : base(model: designTimeModel, type: Blocks.SymplTrace.Model.SymplTraceSensorBlock.Type, name: blockName, imageBlockName: imageBlockName, x: x, y: y, parentID: parentID, id: id, scheduleMode: scheduleMode, targetDeviceID: targetDeviceID, radius: 80d)
    { }
  }
}
