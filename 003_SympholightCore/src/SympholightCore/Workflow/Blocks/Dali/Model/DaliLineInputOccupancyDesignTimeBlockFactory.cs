/*
 * Publishes one design-time target per external DALI line for the occupancy block and keeps that
 * target in step with the line. The constructor subscribes to the manager's line-added and
 * line-removed events. An added line becomes a TargetInstance keyed by its LineId string, and the
 * factory then listens to that line's PropertyChanged to refresh the target's name and tree entry.
 * Removal detaches the line handler and deletes the target by the same key, while Dispose detaches
 * the two manager handlers.
 */
using System;
using System.Collections.Generic;
using A;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public class DaliLineInputOccupancyDesignTimeBlockFactory : DesignTimeBlockFactory, IDisposable
    {
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        /// <summary>
        /// Subscribes at once, so only lines announced after this constructor runs produce targets
        /// here.
        /// </summary>
        internal DaliLineInputOccupancyDesignTimeBlockFactory(IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager externalDaliManager) : base(DaliLineInputOccupancyBlock.BlockDefinition, DaliLineInputOccupancyCategory)
        {
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _externalDaliManager = externalDaliManager;

            _externalDaliManager.ExternalLineAdded += _externalDaliManager_ExternalLineAdded;
            _externalDaliManager.ExternalLineRemoved += _externalDaliManager_ExternalLineRemoved;
        }

        /// <summary>
        /// Shared template passed to the base constructor and used as the source for each line's
        /// category; the handlers never set properties on this object directly.
        /// </summary>
        private static readonly HierarchyElement DaliLineInputOccupancyCategory = new HierarchyElement(OPS.K(122427), OPS.K(134052), 90, 8, string.Empty, OPS.K(134093), true, true, false);

        /// <summary>
        /// Detaches only the two manager handlers; per-line PropertyChanged handlers are removed in
        /// the line-removed handler.
        /// </summary>
        public void Dispose()
        {
            _externalDaliManager.ExternalLineAdded -= _externalDaliManager_ExternalLineAdded;
            _externalDaliManager.ExternalLineRemoved -= _externalDaliManager_ExternalLineRemoved;
        }

        public override bool CreatesInstanceBasedBlocks => true;

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string displayName, double x, double y, Guid diagramGuid, Guid id, WorkflowScheduleModes scheduleMode, Guid scheduleGuid) => new DaliLineInputOccupancyDesignTimeBlock(model, DaliLineInputOccupancyBlock.BlockDefinition, displayName, x, y, diagramGuid, id, scheduleMode, scheduleGuid);

        private void _externalDaliManager_ExternalLineAdded(object sender, ExternalDaliLineEventArgs e)
        {
            // A new HierarchyElement is built from the template, so the line's DisplayName is set
            // on that object and not on the shared category.
            var category = new HierarchyElement(DaliLineInputOccupancyCategory)
            {
                DisplayName = e.ExternalLineEngine.DisplayName
            };

            // Id is LineId.ToString(); the property-changed and removal handlers look targets up
            // by this same string, so all three places must produce identical text.
            var targetInstance = new TargetInstance(e.ExternalLineEngine.LineId.ToString(), e.ExternalLineEngine.DisplayName, OPS.K(131364), ManufacturedType, category);
            _designTimeWorkflowModel.AddTargetInstance(ManufacturedType, targetInstance);

            e.ExternalLineEngine.PropertyChanged += _externalLineEngine_PropertyChanged;
        }

        /// <summary>
        /// Finds the target whose Id equals the sender's LineId string and rewrites its DisplayName
        /// and TreeHierarchy. Other property names, a null sender, or no list under
        /// ManufacturedType leave everything unchanged.
        /// </summary>
        private void _externalLineEngine_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OPS.K(22986))
            {
                // A direct cast: a sender of another type throws InvalidCastException before the
                // null check is reached.
                var externalDaliLine = (ExternalDaliLine)sender;

                if (externalDaliLine != null && _designTimeWorkflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out List<TargetInstance> targetInstances))
                {
                    for (int i = 0; i < targetInstances.Count; i++)
                    {
                        var targetInstance = targetInstances[i];

                        if (externalDaliLine.LineId.ToString() == targetInstance.Id)
                        {
                            // A null DisplayName falls back to a fixed replacement string, so this
                            // handler never sets a target name to null.
                            string displayName = externalDaliLine.DisplayName ?? OPS.K(131381);
                            var treeHierarchy = new HierarchyElement(targetInstance.TreeHierarchy)
                            {
                                DisplayName = displayName
                            };

                            targetInstance.DisplayName = displayName;
                            targetInstance.TreeHierarchy = treeHierarchy;
                            // Stops at the first match; a second target with the same Id would
                            // stay unchanged.
                            return;
                        }
                    }
                }
            }
        }

        private void _externalDaliManager_ExternalLineRemoved(object sender, ExternalDaliLineEventArgs e)
        {
            // The handler is detached first, so it no longer fires for a line whose target is
            // gone.
            e.ExternalLineEngine.PropertyChanged -= _externalLineEngine_PropertyChanged;

            _designTimeWorkflowModel.RemoveTargetInstance(ManufacturedType, e.ExternalLineEngine.LineId.ToString());
        }
    }
}
