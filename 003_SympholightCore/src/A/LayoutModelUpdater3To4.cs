/*
 * Migrates a persisted layout model from version 3 to 4 in place: every layout gets a new random
 * ID, and the items of three-dimensional layouts have Tilt and Roll negated.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Persistence;
using SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace A
{
    
    internal sealed class LayoutModelUpdater3To4 : IPersistentModelUpdater
    {
        public LayoutModelUpdater3To4()
        {
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentLayoutModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 3 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentLayoutModel layoutModel = previousModel as PersistentLayoutModel;
            // Anything that is not a layout model at exactly version 3 comes back untouched, so
            // calling this updater on other data does nothing.
            if (layoutModel == null || previousModel.Version != 3)
            {
                return previousModel;
            }

            layoutModel.Version = 4;
            for (int i = 0; i < layoutModel.Layouts.Count; ++i)
            {
                PersistentLayout layout = layoutModel.Layouts[i];
                // Any earlier ID is discarded, for two-dimensional layouts as well as
                // three-dimensional ones.
                layout.ID = Guid.NewGuid();

                // Flip the tilt and roll values in 3d layouts.
                if (layout.Dimensions == 3 && layout.Items != null)
                {
                    for (int j = 0; j < layout.Items.Count; ++j)
                    {
                        PersistentLayoutItem item = layout.Items[j];
                        // For example, Tilt 15 and Roll -40 become -15 and 40. A three-dimensional
                        // layout whose Items is null is skipped.
                        item.Tilt = -item.Tilt;
                        item.Roll = -item.Roll;
                    }
                }
            }

            return layoutModel;
        }
    }
}
