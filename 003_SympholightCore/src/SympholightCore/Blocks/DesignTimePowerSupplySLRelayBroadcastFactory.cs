/*
 * Builds design-time Power Supply SL relay broadcast blocks and keeps the workflow's selectable
 * targets in step with external DALI lines. Each line reported added becomes a TargetInstance
 * whose Id is the line's LineId string. Later DisplayName changes on that line are copied onto the
 * instance, and removal drops both the instance and the property subscription. The add and remove
 * handlers are wired in the constructor, so lines are registered as the ExternalDaliManager raises
 * ExternalLineAdded.
 */
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SympholightCore.Blocks
{
    internal class DesignTimePowerSupplySLRelayBroadcastFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Shared template for every line's tree entry; handlers copy it before setting a display
        /// name, so this static instance itself is never altered.
        /// </summary>
        private static readonly HierarchyElement _powerSupplyHierarchy = new HierarchyElement("DALI Line", PowerSupplySLRelayBroadcast.Category, 90, 2, string.Empty, "Select a Power Supply SL to use.", true, true, false);

        /// <inheritdoc />
        public override bool CreatesInstanceBasedBlocks { get; } = true;

        /// <summary>
        /// Model that receives the target instance additions, renames and removals made by the line
        /// event handlers.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

        internal DesignTimePowerSupplySLRelayBroadcastFactory(IDesignTimeWorkflowModel workflow, ExternalDaliManager externalDaliManager)
            : base(PowerSupplySLRelayBroadcast.BlockType, _powerSupplyHierarchy)
        {
            _designTimeWorkflowModel = workflow;

            externalDaliManager.ExternalLineAdded += On_externalDaliLine_Added;
            externalDaliManager.ExternalLineRemoved += On_externalDaliLine_Removed;
        }

        /// <summary>
        /// The modelId argument is passed through as the new block's targetId.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeWorkflow, string blockName, double x, double y, Guid blockInstanceId, Guid modelId, WorkflowScheduleModes scheduleMode, Guid scheduleOwnerId)
        {
            return new DesignTimePowerSupplySLRelayBroadcast(designTimeWorkflow, PowerSupplySLRelayBroadcast.BlockType, blockName, x, y, blockInstanceId, modelId, scheduleMode, scheduleOwnerId);
        }

        private void On_externalDaliLine_Added(object sender1, ExternalLineEventArgs e1)
        {
            // Copy-constructed from the template so each line gets its own element and the shared
            // static one keeps its original display name.
            HierarchyElement daliHierarchy = new HierarchyElement(_powerSupplyHierarchy)
            {
                DisplayName = e1.ExternalLineEngine.DisplayName // DisplayName of this HierarchyElement is reported as the Dali line
            };

            // The Id is LineId.ToString(); the rename and removal handlers find this instance
            // again by comparing against that same string.
            TargetInstance targetInstance = new TargetInstance(
                e1.ExternalLineEngine.LineId.ToString(),
                e1.ExternalLineEngine.DisplayName,
                "Configured Power Supply SL on current DALI line",
                ManufacturedType,
                daliHierarchy);

            _designTimeWorkflowModel.AddTargetInstance(ManufacturedType, targetInstance);

            // Paired with the unsubscribe in On_externalDaliLine_Removed, so a removed line no
            // longer pushes renames into the model.
            e1.ExternalLineEngine.PropertyChanged += On_externalDaliLine_PropertyChanged;
        }

        /// <summary>
        /// Only wants to know about DisplayName changes
        /// </summary>
        private void On_externalDaliLine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every other property change is ignored.
            if (e.PropertyName == nameof(ExternalDaliLine.DisplayName))
            {
                ExternalDaliLine updatedExternalDaliLine = (ExternalDaliLine)sender;

                if (updatedExternalDaliLine != null)
                {
                    // If the model has no list for this block type yet, the rename is dropped.
                    if (_designTimeWorkflowModel.AvailableTargetInstances.TryGetValue(ManufacturedType, out List<TargetInstance> targetInstances))
                    {
                        for (int i = 0; i < targetInstances.Count; ++i)
                        {
                            TargetInstance instance = targetInstances[i];

                            // Only the first instance with a matching line id is updated, then the
                            // loop stops.
                            if (updatedExternalDaliLine.LineId.ToString() == instance.Id)
                            {
                                // A null line name is shown as "Undefined"; the hierarchy is
                                // replaced with a fresh copy instead of being edited in place.
                                string daliLineDisplayName = updatedExternalDaliLine.DisplayName ?? "Undefined";
                                HierarchyElement daliHierarchy = new HierarchyElement(instance.TreeHierarchy)
                                {
                                    DisplayName = daliLineDisplayName
                                };

                                instance.DisplayName = daliLineDisplayName;
                                instance.TreeHierarchy = daliHierarchy;

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removal uses the same LineId string that On_externalDaliLine_Added used as the instance
        /// Id.
        /// </summary>
        private void On_externalDaliLine_Removed(object sender, ExternalLineEventArgs e)
        {
            // Unsubscribe from DisplayName of this external line changing
            e.ExternalLineEngine.PropertyChanged -= On_externalDaliLine_PropertyChanged;

            // Remove this external line from target list
            _designTimeWorkflowModel.RemoveTargetInstance(ManufacturedType, e.ExternalLineEngine.LineId.ToString());
        }
    }
}
