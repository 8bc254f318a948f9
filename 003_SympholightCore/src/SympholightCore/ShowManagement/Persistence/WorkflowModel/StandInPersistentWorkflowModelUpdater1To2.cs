// Stand-in: stands in for SympholightCore.ShowManagement.Persistence.WorkflowModel.PersistentWorkflowModelUpdater1To2
// while its real file (src/SympholightCore/ShowManagement/Persistence/WorkflowModel/PersistentWorkflowModelUpdater1To2.cs)
// is out of the build: it reads the GlassTouch block types (Workflow/Blocks/Endpoints/Model/GlassTouch*.cs), which are
// written against another descriptor API (uuid/resourceKey/mode arguments, Res, Uuids, BlockTypeBuilder,
// DynamicallyNamedBlockType) and are out of the build too; their blocks load through a stand-in factory that does nothing.
// The real updater changes only those GlassTouch blocks (it adds their LED properties); this one moves the model from
// version 1 to 2 without adding them and logs each GlassTouch block it leaves as it was.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using log4net;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    public sealed class PersistentWorkflowModelUpdater1To2 : IPersistentModelUpdater
    {
        private static readonly ILog Log = LogManager.GetLogger("PersistentWorkflowModelUpdater");

        /// <summary>
        /// The type identifiers of the GlassTouch T6, T6R and T12 blocks, as their block type files give them.
        /// </summary>
        private static readonly HashSet<string> GlassTouchBlockTypes = new HashSet<string>
        {
            "1e24cf28-a471-48b6-9685-dc777bff1b8d",
            "d8bf2b29-0e3e-49f2-807a-6615e3b1c1fc",
            "GlassTouchT12",
        };

        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 1 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            if (!(previousModel is PersistentWorkflowModel model) || previousModel.Version != 1)
                return previousModel;

            model.Version = 2;
            foreach (var block in model.Blocks)
            {
                if (GlassTouchBlockTypes.Contains(block.Type))
                    Log.WarnFormat("GlassTouch block '{0}' keeps its version 1 properties: the GlassTouch block types are out of this build.", block.Id);
            }

            return model;
        }
    }
}
