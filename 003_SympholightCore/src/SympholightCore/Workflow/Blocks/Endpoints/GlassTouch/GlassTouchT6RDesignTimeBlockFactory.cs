/*
 * Creates design-time touch panel blocks and ties each one to a show device. CreateTargetBlock
 * turns the block's tag into a live-device identifier through GetTargetId and passes both to the
 * new block, so a block whose tag names no matched device gets a null target id.
 * TouchPanelHierarchy is one static element passed to the base constructor and used as the
 * template for target instances.
 */
namespace SympholightCore.Workflow.Blocks.Endpoints.GlassTouch;

using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

internal sealed class GlassTouchT6RDesignTimeBlockFactory : DeviceTargetBlockFactory
{
  public GlassTouchT6RDesignTimeBlockFactory(IDevicesManager devicesManager,
                                             WorkflowModelReferenceObserver workflowModelObserver,
                                             IEnumerable<ISystemDeviceType> supportedDeviceTypes,
                                             IDesignTimeWorkflowModel model,
                                             ISynchronizationTarget synchronizationTarget)
    : base(GlassTouchT6RBlock.Type,
           devicesManager,
           workflowModelObserver,
           supportedDeviceTypes,
           model,
           synchronizationTarget,
           TouchPanelHierarchy)
  {
  }

  /// <summary>
  /// Being static, it is initialized before any instance constructor runs, so it can be passed to
  /// the base call above although it is declared below it.
  /// </summary>
  private static readonly HierarchyElement TouchPanelHierarchy = new HierarchyElement("Utilities",
                                                                                   "Touch Panel",
                                                                                   100,
                                                                                   20,
                                                                                   string.Empty,
                                                                                   "Blocks",
                                                                                   true,
                                                                                   true,
                                                                                   false);

  protected override IDesignTimeBlock CreateTargetBlock(IDesignTimeWorkflowModel model,
                                                        string tag,
                                                        double x,
                                                        double y,
                                                        Guid typeKey,
                                                        Guid id,
                                                        WorkflowScheduleModes mode,
                                                        Guid scheduler)
  {
    // The id is resolved once here, and the block receives it as it stands at creation.
    string targetId = GetTargetId(tag);

    return new GlassTouchT6RDesignTimeBlock(model,
                      tag,
                      targetId,
                      x,
                      y,
                      typeKey,
                      id,
                      mode,
                      scheduler);
  }

  /// <summary>
  /// Describes one managed device as a selectable target: the show device ID string is the instance
  /// key, the live identifier is null when the device has no live device, and the names come from
  /// the device and its system type.
  /// </summary>
  private TargetInstance CreateTargetInstance(IManagedDevice device)
  {
    string targetId = device.LiveDevice?.GetIdentifierString();

    // A new element is built from the shared template, so only this target's DisplayName changes
    // and the static TouchPanelHierarchy is left as it is.
    HierarchyElement targetHierarchy = new HierarchyElement(TouchPanelHierarchy)
    {
      DisplayName = ManufacturedType.DisplayName
    };

    TargetInstance target = new TargetInstance(device.SystemDevice.ID.ToString(),
                                                 targetId,
                                                 device.DisplayName,
                                                 device.SystemDevice.Type.DisplayName,
                                                 ManufacturedType,
                                                 targetHierarchy,
                                                 device.SystemDeviceID);
    return target;
  }

  /// <summary>
  /// The identifier of the live device (the panel found on the bus) behind the show's device that
  /// <paramref name="tag"/> names, or null while no live device is matched to it.
  /// </summary>
  private string GetTargetId(string tag)
  {
    Guid id;
    // A tag that is not a Guid, or a missing DevicesManager, gives null without any query.
    // Otherwise the first show device whose SystemDeviceID equals the Guid is taken, and a tag
    // such as "x1" yields null.
    IManagedDevice device = Guid.TryParse(tag, out id) && DevicesManager != null
      ? DevicesManager.GetAllDevicesInShow().FirstOrDefault(d => d.SystemDeviceID == id)
      : null;
    return device?.LiveDevice?.GetIdentifierString();
  }
}
