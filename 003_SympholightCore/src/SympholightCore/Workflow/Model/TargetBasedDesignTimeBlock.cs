/*
 * Binds a design-time workflow block to one target instance through a target-id property kept
 * first in its property list. That property's choices are the owner's available instances for this
 * block type, minus those already used unless the type allows several blocks per target. The
 * constructor prepends and fills the property and subscribes to owner events and to each
 * instance's DisplayNameChanged, and OnDestroy removes these handlers. Property edits flow into
 * TargetId and TargetDisplayName through OnPropertyChanged, while base-driven id or name changes
 * are written back into the property.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    public abstract class TargetBasedDesignTimeBlock : DesignTimeBlock
    {
        #region Definitions
        public static readonly string TargetIdCategoryText = A.OPS.K(9976);
        #endregion

        #region Member
        /// <summary>
        /// Id of the selected instance after it was removed from the owner's collection; when an
        /// instance with this id is added again while TargetId is null, the block reselects it and
        /// the field is reset to null.
        /// </summary>
        string m_missingId_ = null;
        #endregion

        #region Constructor
        protected TargetBasedDesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, 
            double posX, double posY, System.Guid tabView, System.Guid blockId, WorkflowScheduleModes scheduleMode,
            System.Guid scheduleInstance, double connectorNameMinWidth = 80)
            : this(owner, type, targetId, null, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, connectorNameMinWidth)
        {
        }

        protected TargetBasedDesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, string hardwareId,
            double posX, double posY, System.Guid tabView, System.Guid blockId, WorkflowScheduleModes scheduleMode, System.Guid scheduleInstance,
            double connectorNameMinWidth = 80)
            : base(owner, type, targetId, hardwareId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, connectorNameMinWidth)
        {
            // The base properties are copied, extended and then applied with SetProperties, so the
            // target-id property is prepended rather than added to the base list directly.
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(Properties);
            properties.InsertRange(0, CreateDesignTimeProperties(new BlockPropertyDescriptor[] { ScriptingBlockPropertyManager.TargetId }));

            IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = (IDesignTimeBlockProperty<StringDescriptionPair>)properties[0];
            // For TargetId "t1" and display name "Lamp" the value is the pair ("t1", "Lamp"); with
            // no id the pair is built from the display name alone.
            StringDescriptionPair targetValue = string.IsNullOrEmpty(TargetId) ? new StringDescriptionPair(TargetDisplayName) : new StringDescriptionPair(TargetId, TargetDisplayName);
            // An empty Name is replaced by a fixed fallback text so the value has a name to show.
            if (string.IsNullOrEmpty(targetValue.Name))
            {
                targetValue.Name = A.OPS.K(9957);
            }

            targetIdProperty.Value = targetValue;
            // The filtered list can lack the current value, for example when its instance is in
            // the used set; the value is then put first so it stays among the property's choices.
            List<StringDescriptionPair> availableValues = CreateTargetIdPropertyAvailableList();
            if (!availableValues.Contains(targetValue))
            {
                availableValues.Insert(0, targetValue);
            }
            ((DesignTimeBlockProperty<StringDescriptionPair>)targetIdProperty).UpdateAvailableValues(availableValues);

            SetProperties(properties);
            // A block counts as having a valid target only when TargetId is non-empty.
            IsTargetValid = !string.IsNullOrEmpty(TargetId);

            // Every available instance of this type is watched for renames; the display name comes
            // from the instance whose Id equals the targetId argument, the last one winning if
            // several match.
            List < TargetInstance > instances;
            if (Owner.AvailableTargetInstances.TryGetValue(Type, out instances))
            {
                for (int i = 0; i < instances.Count; i++)
                {
                    instances[i].DisplayNameChanged += TargetInstance_DisplayNameChanged;
                    if (instances[i].Id.Equals(targetId))
                    {
                        TargetDisplayName = instances[i].DisplayName;
                    }
                }
            }

            // Each handler added here is removed in OnDestroy; an owner event still holding one
            // would keep calling into a destroyed block.
            Owner.TargetInstancesChanged += TargetInstances_CollectionChanged;
            Owner.UsedTargetInstancesChanged += Owner_UsedTargetInstancesChanged;
            Owner.SilentUpdateEnded += Owner_SilentUpdateEnded;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Undoes the constructor's subscriptions; only instances still in the owner's collection
        /// are walked, since removals reported through TargetInstancesChanged were unsubscribed
        /// there.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Owner.TargetInstancesChanged -= TargetInstances_CollectionChanged;
            Owner.UsedTargetInstancesChanged -= Owner_UsedTargetInstancesChanged;
            Owner.SilentUpdateEnded -= Owner_SilentUpdateEnded;

            List<TargetInstance> instances;
            if (Owner.AvailableTargetInstances.TryGetValue(Type, out instances))
            {
                for (int i = 0; i < instances.Count; i++)
                {
                    instances[i].DisplayNameChanged -= TargetInstance_DisplayNameChanged;
                }
            }
        }

        protected override void OnTargetDisplayNameChanged(string oldValue, string newValue)
        {
            base.OnTargetDisplayNameChanged(oldValue, newValue);
            // The list is rebuilt first so the choices carry the new name, then the current
            // value's Name is updated in place only when it is set and differs.
            RebuildTargetIdPropertyAvailableList();

            IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = GetProperty<StringDescriptionPair, StringDescriptionPair>
                (ScriptingBlockPropertyManager.TargetId);
            if (targetIdProperty != null)
            {
                if (targetIdProperty.Value?.Name != null && !targetIdProperty.Value.Name.Equals(newValue))
                {
                    targetIdProperty.Value.Name = newValue;
                    // Name was changed on the existing pair rather than through Value, so the
                    // property is told explicitly that its displayed text may have changed.
                    targetIdProperty.NotifyPotentialDisplayValueChanged();
                }
            }
        }

        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            DesignTimeBlockFactory factory;
            // HardwareId is recomputed from the new id only when this block type's factory is a
            // BlockFactory; otherwise it is left unchanged.
            if (Owner.BlockDictionary.TryGetValue(Type, out factory))
            {
                BlockFactory convFac = factory as BlockFactory;
                if (convFac != null)
                {
                    HardwareId = convFac.GetHardwareIdentifier(newTargetId);
                }
            }

            IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = GetProperty<StringDescriptionPair, StringDescriptionPair>
                (ScriptingBlockPropertyManager.TargetId);
            // When the change came from the property itself, OnPropertyChanged has copied Value.Id
            // into TargetId, so the ids match and nothing is written back. Otherwise the pair is
            // updated in place and the choices replaced by a fresh filtered list, which ignores
            // SilentUpdate and does not prepend the current value.
            if (targetIdProperty?.Value != null && !string.Equals(targetIdProperty.Value.Id, newTargetId))
            {
                targetIdProperty.Value.Id = newTargetId;
                targetIdProperty.Value.Name = TargetDisplayName;

                ((DesignTimeBlockProperty<StringDescriptionPair>)targetIdProperty).UpdateAvailableValues(CreateTargetIdPropertyAvailableList());
            }
            
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Only changes to the target-id property are handled.
            if (property.Descriptor == ScriptingBlockPropertyManager.TargetId)
            {
                IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = (IDesignTimeBlockProperty<StringDescriptionPair>)property;

                // A set value copies its Id and Name into the block; a null value, as set when the
                // selected instance is removed, clears the target, and CalculationFailed is reset
                // in both cases.
                if (targetIdProperty.Value != null)
                {
                    TargetId = targetIdProperty.Value.Id;
                    TargetDisplayName = targetIdProperty.Value.Name;
                    IsTargetValid = !string.IsNullOrEmpty(TargetId);
                    CalculationFailed = false;
                }
                else
                {
                    TargetId = null;
                    TargetDisplayName = string.Empty;
                    IsTargetValid = false;
                }
                CalculationFailed = false;
                
            }
        }

        /// <summary>
        /// Rebuilds the availability of the target id property, based on the available target instances for this block and their usage.
        /// </summary>
        protected void RebuildTargetIdPropertyAvailableList()
        {
            // Nothing is rebuilt while the owner is in silent update; Owner_SilentUpdateEnded
            // calls this again once it ends.
            if (!Owner.SilentUpdate)
            {
                IDesignTimeBlockProperty<StringDescriptionPair> availableValuesProperty = GetProperty<StringDescriptionPair, StringDescriptionPair>
                    (ScriptingBlockPropertyManager.TargetId);

                if (availableValuesProperty != null)
                {
                    List<StringDescriptionPair> availableTargets = CreateTargetIdPropertyAvailableList();

                    // Update the available values with the current value, to ensure it can still be shown.
                    if (!string.IsNullOrEmpty(TargetId))
                    {
                        // A current target filtered out of the list is put back first. Example:
                        // instances a and b, used set {a}, TargetId a, type not allowing multiple
                        // instances: the filtered list is [b], a is not found and the result is
                        // [a, b], named after instance a if present, else TargetDisplayName.
                        bool found = false;
                        for (int i = 0; i < availableTargets.Count; i++)
                        {
                            if (availableTargets[i].Id.Equals(TargetId))
                            {
                                found = true;
                                break;
                            }
                        }
                        string displayName = TargetDisplayName;
                        if (!found)
                        {
                            List<TargetInstance> instances;
                            if (Owner.AvailableTargetInstances.TryGetValue(Type, out instances))
                            {
                                for (int i = 0; i < instances.Count; i++)
                                {
                                    if (instances[i].Id == TargetId)
                                    {
                                        displayName = instances[i].DisplayName;
                                    }
                                }
                            }
                            availableTargets.Insert(0, new StringDescriptionPair(TargetId, displayName));
                        }
                    }
                    else
                    {
                        // With no target, the descriptor's initial value is placed first.
                        availableTargets.Insert(0, ScriptingBlockPropertyManager.TargetId.InitialValue);
                    }

                    ((DesignTimeBlockProperty<StringDescriptionPair>)availableValuesProperty).UpdateAvailableValues(availableTargets);
                }
            }
        }
        #endregion

        #region Callbacks
        void Owner_SilentUpdateEnded(object sender, EventArgs e)
        {
            RebuildTargetIdPropertyAvailableList();
        }

        void Owner_UsedTargetInstancesChanged(object sender, TargetInstanceCollectionChangedEventArgs e)
        {
            // Only changes for this block's type matter; events without a type are ignored.
            if (e.Type != null && e.Type.Equals(Type))
            {
                RebuildTargetIdPropertyAvailableList();
            }
        }

        void TargetInstances_CollectionChanged(object sender, TargetInstanceCollectionChangedEventArgs e)
        {
            if (e.Type.Equals(Type))
            {
                if (e.OldItems != null)
                {
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        TargetInstance targetInstance = (TargetInstance)e.OldItems[i];
                        targetInstance.DisplayNameChanged -= TargetInstance_DisplayNameChanged;

                        // Removing the selected instance remembers its id and clears the property
                        // value, a null value being what OnPropertyChanged treats as no target.
                        if (TargetId != null && TargetId.Equals(targetInstance.Id))
                        {
                            m_missingId_ = TargetId;
                            IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = GetProperty<StringDescriptionPair, StringDescriptionPair>
                                (ScriptingBlockPropertyManager.TargetId);
                            if (targetIdProperty.Value != null)
                            {
                                targetIdProperty.Value = null;
                            }
                        }
                    }
                }
                if (e.NewItems != null)
                {
                    TargetInstance addedInstance = null;
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        TargetInstance targetInstance = (TargetInstance)e.NewItems[i];
                        targetInstance.DisplayNameChanged += TargetInstance_DisplayNameChanged;

                        // Example: removing selected instance "x" leaves the remembered id "x" and
                        // a null value; when "x" returns while TargetId is still null, the value
                        // becomes ("x", its display name) and the id is dropped. If another target
                        // was chosen meanwhile, the id stays remembered.
                        if (targetInstance.Id == m_missingId_)
                        {
                            addedInstance = targetInstance;
                        }
                    }
                    if (addedInstance != null && TargetId == null)
                    {
                        IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = GetProperty<StringDescriptionPair, StringDescriptionPair>
                                (ScriptingBlockPropertyManager.TargetId);
                        targetIdProperty.SetValue(new StringDescriptionPair(addedInstance.Id, addedInstance.DisplayName));
                        m_missingId_ = null;
                    }
                }
                RebuildTargetIdPropertyAvailableList();
            }
        }

        /// <summary>
        /// Renames the first choice whose Id matches the renamed instance, changing that pair in
        /// place, and updates TargetDisplayName when the instance is the current target; the sender
        /// must be a TargetInstance.
        /// </summary>
        void TargetInstance_DisplayNameChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string> e)
        {
            IDesignTimeBlockProperty<StringDescriptionPair> targetIdProperty = GetProperty<StringDescriptionPair, StringDescriptionPair>
                (ScriptingBlockPropertyManager.TargetId);

            if (targetIdProperty != null)
            {
                TargetInstance instance = (TargetInstance)sender;
                for (int i = 0; i < targetIdProperty.AvailableValues.Count; i++)
                {
                    StringDescriptionPair pair = targetIdProperty.AvailableValues[i];
                    if (pair.Id == instance.Id)
                    {
                        pair.Name = instance.DisplayName;
                        break;
                    }
                }
                if (TargetId == instance.Id)
                {
                    TargetDisplayName = instance.DisplayName;
                }
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Returns new pairs for this type's instances in the owner's order; a missing used set
        /// counts as empty. An instance is dropped when its id is used and the type does not allow
        /// multiple instances per target. No instances gives an empty list. Example: instances a,
        /// b, c with used {b} give [a, c], or [a, b, c] when multiples are allowed.
        /// </summary>
        List<StringDescriptionPair> CreateTargetIdPropertyAvailableList()
        {
            List<StringDescriptionPair> availableTargets = new List<StringDescriptionPair>();
            List<TargetInstance> instances;
            if (Owner.AvailableTargetInstances.TryGetValue(Type, out instances))
            {
                if (!Owner.UsedTargetInstances.TryGetValue(Type, out HashSet<string> usedIDs))
                {
                    usedIDs = new HashSet<string>();
                }

                for (int i = 0; i < instances.Count; i++)
                {
                    if (Type.AllowsMultipleInstancesPerTarget || !usedIDs.Contains(instances[i].Id))
                    {
                        availableTargets.Add(new StringDescriptionPair(instances[i].Id, instances[i].DisplayName));
                    }
                }
            }
            return availableTargets;
        }
        #endregion
    }
}
