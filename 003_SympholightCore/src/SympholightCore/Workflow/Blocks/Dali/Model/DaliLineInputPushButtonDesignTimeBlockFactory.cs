/*
 * Keeps one design-time push-button target per external DALI line. Line-added events create a
 * TargetInstance whose Id is the line's LineId string and hook that line's PropertyChanged event.
 * Name changes are copied into the target, and line-removed events unhook the line and delete the
 * target by the same Id. The manager subscriptions are made in the constructor and released in
 * Dispose, so a factory left undisposed stays attached to the manager.
 */
using System;
using System.Collections.Generic;
using A;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public class DaliLineInputPushButtonDesignTimeBlockFactory : DesignTimeBlockFactory, IDisposable
    {
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        /// <summary>
        /// Lines already known to the manager before this point raise no added event here and so
        /// get no target from this factory.
        /// </summary>
        internal DaliLineInputPushButtonDesignTimeBlockFactory(IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager externalDaliManager) : base(DaliLineInputPushButtonBlock.BlockDefinition, DaliLineInputPushButtonCategory)
        {
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _externalDaliManager = externalDaliManager;

            _externalDaliManager.ExternalLineAdded += _externalDaliManager_ExternalLineAdded;
            _externalDaliManager.ExternalLineRemoved += _externalDaliManager_ExternalLineRemoved;
        }

        /// <summary>
        /// Template category for the base constructor and the source copied for every line's tree
        /// entry.
        /// </summary>
        private static readonly HierarchyElement DaliLineInputPushButtonCategory = new HierarchyElement(OPS.K(122427), OPS.K(134968), 90, 7, string.Empty, OPS.K(134991), true, true, false);

        /// <summary>
        /// Releases the manager events only; each line's PropertyChanged handler is removed when
        /// that line is removed.
        /// </summary>
        public void Dispose()
        {
            _externalDaliManager.ExternalLineAdded -= _externalDaliManager_ExternalLineAdded;
            _externalDaliManager.ExternalLineRemoved -= _externalDaliManager_ExternalLineRemoved;
        }

        public override bool CreatesInstanceBasedBlocks => true;

        /// <summary>
        /// Every block gets the shared DaliLineInputPushButtonBlock.BlockDefinition, whatever
        /// values the caller passes.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string displayName, double x, double y, Guid diagramGuid, Guid id, WorkflowScheduleModes scheduleMode, Guid scheduleGuid) => new DaliLineInputPushButtonDesignTimeBlock(model, DaliLineInputPushButtonBlock.BlockDefinition, displayName, x, y, diagramGuid, id, scheduleMode, scheduleGuid);

        private void _externalDaliManager_ExternalLineAdded(object sender, ExternalDaliLineEventArgs e)
        {
            // The line's name goes onto a new element built from the template, leaving the static
            // category untouched.
            var category = new HierarchyElement(DaliLineInputPushButtonCategory)
            {
                DisplayName = e.ExternalLineEngine.DisplayName
            };

            // Registered under ManufacturedType. For example, a line whose LineId.ToString()
            // yields "7" is stored with Id "7", and later found or removed by comparing against
            // "7".
            var targetInstance = new TargetInstance(e.ExternalLineEngine.LineId.ToString(), e.ExternalLineEngine.DisplayName, OPS.K(131364), ManufacturedType, category);
            _designTimeWorkflowModel.AddTargetInstance(ManufacturedType, targetInstance);

            e.ExternalLineEngine.PropertyChanged += _externalLineEngine_PropertyChanged;
        }

        /// <summary>
        /// Reacts to a single property name. It scans the targets under ManufacturedType for the
        /// one with the sender's LineId string, then replaces its DisplayName and its tree entry.
        /// </summary>
        private void _externalLineEngine_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == OPS.K(22986))
            {
                // The cast throws for a sender that is not an ExternalDaliLine; the following null
                // test only covers a null sender.
                var externalDaliLine = (ExternalDaliLine)sender;

                if (externalDaliLine != null && _designTimeWorkflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out List<TargetInstance> targetInstances))
                {
                    for (int i = 0; i < targetInstances.Count; i++)
                    {
                        var targetInstance = targetInstances[i];

                        if (externalDaliLine.LineId.ToString() == targetInstance.Id)
                        {
                            // Falls back to a fixed string when the line has no name.
                            string displayName = externalDaliLine.DisplayName ?? OPS.K(131381);
                            var treeHierarchy = new HierarchyElement(targetInstance.TreeHierarchy)
                            {
                                DisplayName = displayName
                            };

                            targetInstance.DisplayName = displayName;
                            targetInstance.TreeHierarchy = treeHierarchy;
                            // Returns after the first matching Id, so later duplicates are not
                            // touched.
                            return;
                        }
                    }
                }
            }
        }

        private void _externalDaliManager_ExternalLineRemoved(object sender, ExternalDaliLineEventArgs e)
        {
            // Unhooked before the target is removed, so this line's name changes stop reaching the
            // factory.
            e.ExternalLineEngine.PropertyChanged -= _externalLineEngine_PropertyChanged;

            _designTimeWorkflowModel.RemoveTargetInstance(ManufacturedType, e.ExternalLineEngine.LineId.ToString());
        }
    }
}
