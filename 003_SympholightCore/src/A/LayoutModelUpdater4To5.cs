/*
 * Migrates a persisted layout model from version 4 to 5 in place. Each layout gets the same fixed
 * IsVisible value, items, images and labels get Preview set to true, and groups get IsVisible set
 * to true. Any other model or version is returned unchanged.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Persistence;
using Torverex.Devices.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace A
{
    
    internal sealed class LayoutModelUpdater4To5 : IPersistentModelUpdater
    {
        public LayoutModelUpdater4To5()
        {
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentLayoutModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 4 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentLayoutModel layoutModel = previousModel as PersistentLayoutModel;
            if (layoutModel == null || previousModel.Version != 4)
            {
                return previousModel;
            }

            layoutModel.Version = 5;
            for (int l = 0; l < layoutModel.Layouts.Count; ++l)
            {
                PersistentLayout layout = layoutModel.Layouts[l];

                // Overwrites whatever visibility the layout had, with the same value for every
                // layout.
                layout.IsVisible = (LayoutRootLayers)14;

                // The null test is part of each loop condition, so a missing Items, Groups, Images
                // or Labels list just skips that loop. Existing flags are overwritten with true,
                // not merged.
                for (int j = 0; layout.Items != null && j < layout.Items.Count; ++j)
                {
                    layout.Items[j].Preview = true;
                }
                for (int i = 0; layout.Groups != null && i < layout.Groups.Count; ++i)
                {
                    layout.Groups[i].IsVisible = true;
                }
                for (int i = 0; layout.Images != null && i < layout.Images.Count; ++i)
                {
                    layout.Images[i].Preview = true;
                }
                for (int i = 0; layout.Labels != null && i < layout.Labels.Count; ++i)
                {
                    layout.Labels[i].Preview = true;
                }
            }

            return layoutModel;
        }
    }
}
