/*
 * Migrates a version 8 workflow model straight to version 10 in place, so no version 9 step runs
 * on it. Five block types each have one boolean mode property: if it exists its value is set to
 * the migrated value from BoolPropertyMigrateHelper, and if not it is added with the value False.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.Workflow.Blocks.Analog;
using SympholightCore.Workflow.Blocks.Device.DigitalMediaPlayer;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Internal.ShowManagement.Persistence;


namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
	/// <summary>
	/// This is the persistent workflow model updater for version 8 to version 10.
	/// </summary>
	internal class PersistentWorkflowModelUpdater8To10 : IPersistentModelUpdater
	{
		public Type GetPersistentModelType() => typeof(PersistentWorkflowModel);

		/// <summary>
		/// Only version 8 is accepted.
		/// </summary>
		public ReadOnlyCollection<int> GetSupportedPreviousVersions() => new List<int> { 8 }.AsReadOnly();

		public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
		{
			var wfModel = previousModel as PersistentWorkflowModel;
			// Any other model type or version is returned unchanged.
			if (wfModel == null || previousModel.Version != 8/*known previous version*/)
			{
				return previousModel;
			}

			var newModel = wfModel;
			newModel.Version = 10;

			foreach (var bp in newModel.Blocks)
			{
				bool foundTbp;

				// The checks are separate ifs rather than else-ifs, so each of the five type tests
				// runs for every block.
				if (bp.Type.Equals(Invertnumberblock.Type.Identifier))
				{
					UpdateProperty(bp, Invertnumberblock.Invertmode.Identifier, out foundTbp);
					if (!foundTbp)
						AddProperty(bp, Invertnumberblock.Invertmode);
				}

				if (bp.Type.Equals(Negationblock.Type.Identifier))
				{
					UpdateProperty(bp, Negationblock.Negationmode.Identifier, out foundTbp);
					if (!foundTbp)
						AddProperty(bp, Negationblock.Negationmode);
				}
				if (bp.Type.Equals(DigitalMediaPlayerBlock.Type.Identifier))
				{
					UpdateProperty(bp, DigitalMediaPlayerBlock.Drivefunction.Identifier, out foundTbp);

					if (!foundTbp)
						AddProperty(bp, DigitalMediaPlayerBlock.Drivefunction);
				}
				if (bp.Type.Equals(AbsoluteToAnalogRenderBlock.Type.Identifier))
				{
					UpdateProperty(bp, AbsoluteToAnalogRenderBlock.Drivefunction.Identifier, out foundTbp);

					if (!foundTbp)
						AddProperty(bp, AbsoluteToAnalogRenderBlock.Drivefunction);
				}
				if (bp.Type.Equals(AnalogflatramprenderBlock.Type.Identifier))
				{
					UpdateProperty(bp, AnalogflatramprenderBlock.Durationpow.Identifier, out foundTbp);

					if (!foundTbp)
						AddProperty(bp, AnalogflatramprenderBlock.Durationpow);
				}
			}
			return newModel;
		}

		/// <summary>
		/// If not found, will create new property that has not been set up before.
		/// </summary>
		private static void AddProperty(PersistentWorkflowBlock bp, BoolBlockPropertyDescriptor bppd)
		{
			// A null descriptor adds nothing.
			if (bppd != null)
			{
				// The value type text comes from the descriptor type's ToString, and a new
				// property always starts as False.
				var wfP = new PersistentWorkflowProperty
				{
					ValueType = bppd.Type.ToString(),
					Identifier = bppd.Identifier,
					Value = Boolean.FalseString
				};
				bp.Properties.Add(wfP);
			}
		}

		/// <summary>
		/// Sets the migrated value on the property with the given identifier, if the block has one.
		/// </summary>
		private static void UpdateProperty(PersistentWorkflowBlock bp, string id, out bool foundbp)
		{
			// Only the first property with the identifier is updated, and foundbp is reset on
			// every call so a miss on one block type does not carry over.
			foundbp = false;
			for (int prop_index = 0; prop_index < bp.Properties.Count; ++prop_index)
			{
				if (bp.Properties[prop_index].Identifier.Equals(id))
				{
					bp.Properties[prop_index].Value = BoolPropertyMigrateHelper.MigratedValue;
					foundbp = true;
					return;
				}
			}
		}
	}
}
