namespace SympholightCore.Workflow.Blocks.Endpoints.GlassTouch;

using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
#if ORIGINAL_SCRIPTING
using SympholightCore.Scripting;
#else
using SympholightCore.Common.Scripting;
#endif
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Design;

internal sealed class GlassTouchT6RDesignTimeBlockFactory : GlassTouchDesignTimeBlockFactory
{
  public GlassTouchT6RDesignTimeBlockFactory(IDevicesManager devicesManager,
                                             ScriptEngine scriptEngine,
                                             IEnumerable<ISystemDeviceType> supportedDeviceTypes,
                                             IDesignTimeWorkflowModel model,
                                             ISynchronizationTarget synchronizationTarget)
    : base(GlassTouchT6RBlock.Type,
           devicesManager,
           scriptEngine,
           supportedDeviceTypes,
           model,
           synchronizationTarget,
           TouchPanelHierarchy)
  {
  }

  private static readonly HierarchyElement TouchPanelHierarchy = new HierarchyElement(BlockIcons.UtilitiesTouchPanelCategorySmallIcon,
                                                                                   BlockPalette.PaletteCategoryUtilitiesTouchPanel,
                                                                                   100,
                                                                                   20,
                                                                                   string.Empty,
                                                                                   BlockPalette.PaletteCategoryBlocks,
                                                                                   true,
                                                                                   true,
                                                                                   false);

  protected override IDesignTimeBlock CreateDeviceBlock(IDesignTimeWorkflowModel model,
                                                        string tag,
                                                        double x,
                                                        double y,
                                                        Guid typeKey,
                                                        Guid id,
                                                        WorkflowScheduleModes mode,
                                                        Guid scheduler)
  {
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

  protected override TargetInstance CreateTargetInstance(IManagedDevice device)
  {
    string targetId = device.LiveDevice?.GetIdentifierString();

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
}
