/*
 * Migrates a saved layout model step by step through three updaters, each accepting exactly one
 * earlier version and raising it by one: 3 to 4, 4 to 5 and 5 to 6. Each one returns its input
 * untouched when it is not a layout model or has another version. Otherwise it edits the model in
 * place and returns the same object. The last step needs the system model to tell which devices
 * have RGB or RGBW faders, and it records group conversions on the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.OldRenderEngine;
using Torverex.OldRenderEngine.Rendering.Faders;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
  internal sealed class LayoutNextToSurfaceVersionUpdater : IPersistentModelUpdater
  {
    public Type GetPersistentModelType()
    {
      return typeof (PersistentLayoutModel);
    }

    public ReadOnlyCollection<int> GetSupportedPreviousVersions()
    {
      return new List<int>
      {
        3
      }.AsReadOnly();
    }

    public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
    {        
      PersistentLayoutModel model;
      
      model = previousModel as PersistentLayoutModel;

      if (model == null)
      {
        return previousModel;
      }

      if (previousModel.Version != 3)
      {
        return previousModel;
      }

      // The version is raised before the edits; Layouts must not be null, since its Count is read
      // unguarded.
      model.Version = 4;
      
      for (int i = 0; i < model.Layouts.Count; i++)
      {
        var layout = model.Layouts[i];

        // Every layout gets a new random ID, so running this on the same file twice yields
        // different IDs.
        layout.ID = Guid.NewGuid();

        // Only 3D layouts change: tilt and roll flip sign, so an item with Tilt 30 and Roll -10
        // ends with Tilt -30 and Roll 10.
        if (layout.Dimensions == 3 && layout.Items != null)
        {
          for (int j = 0; j < layout.Items.Count; j++)
          {
            var item = layout.Items[j];
            item.Tilt = -item.Tilt;
            item.Roll = -item.Roll;
          }
        }
      }
      
      return model;
    }
  }

  internal sealed class NotAllLayersVisibleByDefaultUpdater : IPersistentModelUpdater
  {
    public Type GetPersistentModelType()
    {
      return typeof (PersistentLayoutModel);
    }

    public ReadOnlyCollection<int> GetSupportedPreviousVersions()
    {
      return new List<int>
      {
        4
      }.AsReadOnly();
    }

    public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
    {        
      PersistentLayoutModel model;
      
      model = previousModel as PersistentLayoutModel;

      if (model == null)
      {
        return previousModel;
      }

      if (previousModel.Version != 4)
      {
        return previousModel;
      }

      model.Version = 5;
      
      for (int i = 0; i < model.Layouts.Count; i++)
      {
        var layout = model.Layouts[i];
        // Every layout is set to show just the Aim and Effect root layers, whatever it showed
        // before.
        layout.IsVisible = Torverex.Devices.Arrangement.LayoutRootLayers.Aim | Torverex.Devices.Arrangement.LayoutRootLayers.Effect;

        // Items, Groups, Images and Labels may be null here; each loop skips a missing list.
        for (int j = 0; layout.Items != null && j < layout.Items.Count; j++)
        {
          var item = layout.Items[j];
          item.Preview = true;
        }
        for (int j = 0; layout.Groups != null && j < layout.Groups.Count; j++)
        {
          var item = layout.Groups[j];
          item.IsVisible = true;
        }
        for (int j = 0; layout.Images != null && j < layout.Images.Count; j++)
        {
          var item = layout.Images[j];
          item.Preview = true;
        }
        for (int j = 0; layout.Labels != null && j < layout.Labels.Count; j++)
        {
          var item = layout.Labels[j];
          item.Preview = true;
        }
      }
      
      return model;
    }
  }
  
  internal partial class RgbwIntegrationUpdater : IPersistentModelUpdater
  {
    private readonly ISystemModel _systemModel;

    public RgbwIntegrationUpdater(ISystemModel systemModel)
    {
      _systemModel = systemModel;
    }

    public Type GetPersistentModelType()
    {
      return typeof (PersistentLayoutModel);
    }

    public ReadOnlyCollection<int> GetSupportedPreviousVersions()
    {
      return new List<int>
      {
        5
      }.AsReadOnly();
    }

    public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
    {        
      PersistentLayoutModel model;
      
      model = previousModel as PersistentLayoutModel;

      if (model == null)
      {
        return previousModel;
      }

      if (previousModel.Version != 5)
      {
        return previousModel;
      }

      // The sets start empty on every run; a device whose type connects both the RGB and the RGBW
      // fader class lands in both.
      model.RgbItems = new HashSet<Guid>();
      model.RgbwItems = new HashSet<Guid>();
      foreach (ISystemDevice device in _systemModel.Devices)
      {
        if (device.Type.ConnectedFunctionClasses.Contains(RgbFaderFuncSpec.Class))
        {
          model.RgbItems.Add(device.ID);
        }
        if (device.Type.ConnectedFunctionClasses.Contains(RgbwFaderFuncSpec.Class))
        {
          model.RgbwItems.Add(device.ID);
        }
      }

      // Group membership is settled first, then every RGBW wildcard group is renamed, including
      // groups this step converted from RGB; the version rises to 6 only after both.
      UpdateRgbwGroupMembership(model);
      ReplaceAllDmxColXFixturesNameInGroups(model);
        
      model.Version = 6;
      
      return model;
    }

    /// <summary>
    /// Gives every wildcard group of the RGBW (colour X) fader class, in every layout, the name of
    /// the all-DMX-colour-X-fixtures group.
    /// </summary>
    private static void ReplaceAllDmxColXFixturesNameInGroups(PersistentLayoutModel model)
    {
      foreach (var layout in model.Layouts)
      {
        foreach (var group in layout.Groups)
        {
          if (group.IsWildcardGroup && group.FunctionClass == RgbwFaderFuncSpec.Class.Name)
          {
            group.Name = LayoutManager.AllDmxColorXFixturesName;
          }
        }
      }
    }

    /// <summary>
    /// Per layout, makes sure there is an RGBW wildcard group when the layout holds RGBW devices,
    /// either by converting the RGB wildcard group or by inserting a new one. Nothing happens when
    /// the system has no RGBW devices.
    /// </summary>
    private static void UpdateRgbwGroupMembership(PersistentLayoutModel model)
    {
      if (model.RgbwItems.Count > 0)
      {
        foreach (var item in model.Layouts)
        {
          bool hasRgbwItems = false;
          foreach (var i in item.Items)
          {
            if (model.RgbwItems.Contains(i.Device))
            {
              hasRgbwItems = true;
              break;
            }
          }
          bool hasRgbItems = false;
          foreach (var i in item.Items)
          {
            if (model.RgbItems.Contains(i.Device))
            {
              hasRgbItems = true;
              break;
            }
          }
          
          bool hasRgbwGroup = false;
          foreach (var g in item.Groups)
          {
            if (g.IsWildcardGroup && g.FunctionClass.Equals(RgbwFaderFuncSpec.Class.Name))
            {
              hasRgbwGroup = true;
              break;
            }
          }

          PersistentLayoutGroup oldRgbGroup = null;
          int oldRgbGroupIndex = -1;
          // Only the first RGB wildcard group and its index are kept; the index places a new RGBW
          // group later.
          for (int index = 0; index < item.Groups.Count; index++)
          {
            PersistentLayoutGroup g = item.Groups[index];
            if (g.IsWildcardGroup && g.FunctionClass.Equals(RgbFaderFuncSpec.Class.Name))
            {
              oldRgbGroup = g;
              oldRgbGroupIndex = index;
              break;
            }
          }
          // Conversion applies only to a layout with RGBW devices, no RGB devices, an RGB wildcard
          // group and no RGBW wildcard group. The group keeps its ID and position, and only its
          // class changes, plus its name when that is the literal "[mDmx]Col".
          if (!hasRgbItems && oldRgbGroup != null && hasRgbwItems && !hasRgbwGroup)
          {
            oldRgbGroup.FunctionClass = RgbwFaderFuncSpec.Class.Name;
            if (oldRgbGroup.Name == "[mDmx]Col")
            {
              oldRgbGroup.Name = LayoutManager.AllDmxColorXFixturesName;
            }
            // One true entry per layout item: with 5 items the list holds 5 true values.
            var isRgbwList = new List<bool>();
            for (int i = 0; i < item.Items.Count; i++)
            {
              isRgbwList.Add(true);
            }
            var info = new RgbwGroupTransferInfo
            {
              OldGroup = oldRgbGroup,
              IsRgbwByGroupIndex = isRgbwList,
            };
            // The new info goes in front of any earlier ones, so after converting layouts A and
            // then B the array reads B, A.
            var infos = new List<RgbwGroupTransferInfo>();
            infos.Add(info);
            if (model.RgbwMigrationInfo != null)
            {
              infos.AddRange(model.RgbwMigrationInfo);
            }
            model.RgbwMigrationInfo = infos.ToArray();
          }
          else if (hasRgbwItems && !hasRgbwGroup)
          {
            // Reached when the layout has RGBW devices and no RGBW wildcard group but conversion
            // did not apply, for example because it also holds RGB devices. A new, visible,
            // unlocked wildcard group is created.
            var group = new PersistentLayoutGroup
            {
              FunctionClass = RgbwFaderFuncSpec.Class.Name,
              ID = Guid.NewGuid(),
              Name = LayoutManager.AllDmxColorXFixturesName,
              IsWildcardGroup = true,
              IsLocked = false,
              IsVisible = true,
            };
            // The new group goes right after the RGB wildcard group, so one found at index 2 puts
            // it at 3; without one it goes first.
            if (oldRgbGroupIndex > -1)
            {
              item.Groups.Insert(oldRgbGroupIndex + 1, group);
            }
            else
            {
              item.Groups.Insert(0, group);
            }
          }
        }
      }
    }
  }
}
