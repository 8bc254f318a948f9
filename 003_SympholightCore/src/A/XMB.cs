/*
 * Migrates a persisted layout model from version 5 to 6 using the system model passed to the
 * constructor. RgbItems and RgbwItems are rebuilt from the devices whose types have RGB or RGBW
 * fader function classes. Each layout's wildcard groups are then adjusted for RGBW devices, and E
 * is called on the same model. The version is set to 6 only after both steps; other models or
 * versions are returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Persistence;
using Torverex.Devices.Configuration;
using Torverex.OldRenderEngine;
using Torverex.OldRenderEngine.Rendering.Faders;
using SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace A
{
    
    internal partial class XMB : IPersistentModelUpdater
    {
        /// <summary>
        /// Its Devices are the only source for the RGB and RGBW sets built in UpdateModel.
        /// </summary>
        private readonly SystemModel systemModel;
        
        public XMB(SystemModel systemModel)
        {
            this.systemModel = systemModel;
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentLayoutModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 5 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentLayoutModel layoutModel = previousModel as PersistentLayoutModel;
            if (layoutModel == null || previousModel.Version != 5)
            {
                return previousModel;
            }

            // New sets replace any earlier contents, so the result depends only on the current
            // system model.
            layoutModel.RgbItems = new HashSet<Guid>();
            layoutModel.RgbwItems = new HashSet<Guid>();

            // Collect the devices that have RGB or RGBW fader functions.
            foreach (ISystemDevice device in this.systemModel.Devices)
            {
                // A device type that has both classes lands in both sets.
                if (device.Type.ConnectedFunctionClasses.Contains(RgbFaderFuncSpec.Class))
                {
                    layoutModel.RgbItems.Add(device.ID);
                }

                if (device.Type.ConnectedFunctionClasses.Contains(RgbwFaderFuncSpec.Class))
                {
                    layoutModel.RgbwItems.Add(device.ID);
                }
            }

            ConvertRgbWildcardGroups(layoutModel);
            E(layoutModel);

            layoutModel.Version = 6;
            return layoutModel;
        }

        /// <summary>
        /// Does nothing when no device is RGBW. A layout with RGBW items, no RGB items, no RGBW
        /// wildcard but an RGB wildcard has that group converted in place and recorded for
        /// migration. Any other layout with RGBW items and no RGBW wildcard gets a new RGBW
        /// wildcard group inserted. Layouts with an RGBW wildcard or no RGBW items are left as they
        /// are.
        /// </summary>
        private static void ConvertRgbWildcardGroups(PersistentLayoutModel layoutModel)
        {
            if (layoutModel.RgbwItems.Count > 0)
            {
                foreach (PersistentLayout layout in layoutModel.Layouts)
                {
                    bool hasRgbwItems = false;
                    foreach (PersistentLayoutItem item in layout.Items)
                    {
                        if (layoutModel.RgbwItems.Contains(item.Device))
                        {
                            hasRgbwItems = true;
                            break;
                        }
                    }
                    bool hasRgbItems = false;
                    foreach (PersistentLayoutItem item in layout.Items)
                    {
                        if (layoutModel.RgbItems.Contains(item.Device))
                        {
                            hasRgbItems = true;
                            break;
                        }
                    }
                    bool hasRgbwWildcard = false;
                    foreach (PersistentLayoutGroup group in layout.Groups)
                    {
                        if (group.IsWildcardGroup && group.FunctionClass.Equals(RgbwFaderFuncSpec.Class.Name))
                        {
                            hasRgbwWildcard = true;
                            break;
                        }
                    }
                    PersistentLayoutGroup oldWildcard = null;
                    int rgbWildcardIndex = -1;
                    // Only the first RGB wildcard group is taken, and its index decides where a
                    // new RGBW group goes.
                    for (int j = 0; j < layout.Groups.Count; j++)
                    {
                        PersistentLayoutGroup group = layout.Groups[j];
                        if (group.IsWildcardGroup && group.FunctionClass.Equals(RgbFaderFuncSpec.Class.Name))
                        {
                            oldWildcard = group;
                            rgbWildcardIndex = j;
                            break;
                        }
                    }
                    if (!hasRgbItems && oldWildcard != null && hasRgbwItems && !hasRgbwWildcard)
                    {
                        oldWildcard.FunctionClass = RgbwFaderFuncSpec.Class.Name;
                        // Only the name EHC.H(154418) is swapped for the standard name; any other
                        // name is kept.
                        if (oldWildcard.Name == EHC.H(154418))
                        {
                            oldWildcard.Name = LayoutManager.AllDmxColorXFixturesName;
                        }
                        // Add the device group indexes to a transfer info object.
                        List<bool> rgbwByGroupIndex = new List<bool>();
                        // One true flag is added per layout item, so 7 items give 7 entries.
                        for (int m = 0; m < layout.Items.Count; m++)
                        {
                            rgbwByGroupIndex.Add(true);
                        }
                        List<RgbwGroupTransferInfo> list = new List<RgbwGroupTransferInfo>();
                        list.Add(new RgbwGroupTransferInfo
                        {
                            OldGroup = oldWildcard, 
                            IsRgbwByGroupIndex =  rgbwByGroupIndex 
                        });
                        // The new entry comes first and earlier entries follow, so after two
                        // converted layouts the array holds the later layout's entry before the
                        // earlier one's.
                        if (layoutModel.RgbwMigrationInfo != null)
                        {
                            list.AddRange(layoutModel.RgbwMigrationInfo);
                        }
                        layoutModel.RgbwMigrationInfo = list.ToArray();
                    }
                    else if (hasRgbwItems && !hasRgbwWildcard)
                    {
                        // Add rgbw wildcard group if there are none.
                        PersistentLayoutGroup newWildcard = new PersistentLayoutGroup { FunctionClass = RgbwFaderFuncSpec.Class.Name, ID = Guid.NewGuid(), Name = LayoutManager.AllDmxColorXFixturesName, IsWildcardGroup = true, IsLocked = false, IsVisible = true };
                        // The new group goes right after the RGB wildcard when there is one, so
                        // groups [X, RGB wildcard, Y] become [X, RGB wildcard, new, Y]. Otherwise
                        // the new group becomes the first group.
                        if (rgbWildcardIndex > -1)
                        {
                            layout.Groups.Insert(rgbWildcardIndex + 1, newWildcard);
                        }
                        else
                        {
                            layout.Groups.Insert(0, newWildcard);
                        }
                    }
                }
            }
        }
    }
}
