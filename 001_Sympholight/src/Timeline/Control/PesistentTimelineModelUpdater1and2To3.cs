/*
 * Upgrades persistent timeline layout models of version 1 or 2 to version 3 by restamping the
 * version number only, leaving the saved data as it was.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Scripting.Compatibility;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

namespace Sympholight.Timeline.Control
{
	public sealed class PesistentTimelineModelUpdater1and2To3 : IPersistentModelUpdater
	{
		public PesistentTimelineModelUpdater1and2To3()
		{
		}

		public Type GetPersistentModelType()
		{
			return typeof(PersistentTimelineLayoutModel);
		}

		public ReadOnlyCollection<int> GetSupportedPreviousVersions()
		{
		    return Array.AsReadOnly(new[] {1, 2});
		}

		public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
		{
            // A model of another type yields null from the cast and is returned as null.
            var model = previousModel as PersistentTimelineLayoutModel;

            if (model != null)
            {
                ((PersistentModel)model).Version = 3;
            }

		    return model;
		}
	}
}
