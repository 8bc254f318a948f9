/*
 * Models a DALI group block at design time and keeps three things in step with the system. It
 * offers the ballasts of the target group as choices for a reference ballast. It copies the chosen
 * ballast's colour type, dimming curve and colour-temperature range into four properties. It turns
 * the variables found in scene formulas into interchangeable double inputs. The constructor checks
 * its dependencies, seeds 16 default scenes, builds the inputs, picks the first ballast and then
 * subscribes to four events, which OnDestroy removes again. Group-membership and target changes
 * rebuild the ballast list. A new selection or a device attribute change refreshes the copied
 * values. A device rename refreshes the selected entry. The set currentVariables carries the
 * previous variables from one UpdateVariables call to the next.
 */
using Autofac;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Interfaces.Dali;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using A;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public sealed class DaliGroupDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        private readonly ISystemModel systemModel;
        private readonly ExternalDaliManager ext;
        private readonly WorkflowModelReferenceObserver linkingBlockRepository;
        /// <summary>
        /// Handles to the block's own properties; they are fetched once in the constructor and
        /// written by the refresh methods.
        /// </summary>
        private readonly IDesignTimeBlockProperty<DaliDevice> referenceBallast;
        private readonly IDesignTimeBlockProperty<DaliBallastColorType> refBallastColorType;
        private readonly IDesignTimeBlockProperty<DaliBallastDimmingCurveType> refBallastDimmingCurve;
        private readonly Int64DesignTimeBlockProperty refBallastTemperatureMin;
        private readonly Int64DesignTimeBlockProperty refBallastTemperatureMax;

        /// <summary>
        /// The two scratch sets are cleared at the start of each UpdateVariables call.
        /// currentVariables is replaced with the newly extracted set each time, not merged into it.
        /// </summary>
        private readonly HashSet<string> addedVariables = new HashSet<string>();
        private readonly HashSet<string> removedVariables = new HashSet<string>();
        private HashSet<string> currentVariables = new HashSet<string>();

        internal DaliGroupDesignTimeBlock(IDesignTimeWorkflowModel workflowModel,
            IBlockType blockType,
            string targetId,
            double positionX, double positionY,
            Guid id,
            Guid parentId,
            WorkflowModelReferenceObserver linkingBlockRepo,
            ISystemModel systemModel,
            ExternalDaliManager iExtCommunication,
            WorkflowScheduleModes scheduleModes, Guid associatedScript)
            : base(
                  workflowModel,
                  blockType,
                  targetId,
                  positionX,
                  positionY,
                  id,
                  parentId,
                  scheduleModes,
                  associatedScript,
                  80)
        {
            // These checks run after the base constructor but before any field is stored or any
            // event is subscribed.
            if (systemModel == null)
            {
                throw new ArgumentNullException(nameof(systemModel));
            }

            if (iExtCommunication == null)
            {
                throw new ArgumentNullException(nameof(iExtCommunication));
            }

            if ( linkingBlockRepo == null )
            {
                throw new ArgumentNullException(nameof(linkingBlockRepo));
            }

            this.systemModel = systemModel;
            this.ext = iExtCommunication;
            this.linkingBlockRepository = linkingBlockRepo;

            this.referenceBallast = this.GetProperty<DaliDevice, DaliDevice>(DaliGroupBlock.ReferenceBallast);
            // With this set to false, the designer cannot unset the reference ballast; the code
            // below still assigns null when there are no ballasts.
            this.referenceBallast.CanUnsetValue = false;
            this.refBallastColorType = this.GetProperty<DaliBallastColorType, DaliBallastColorType>(DaliGroupBlock.RefBallastColorType);
            this.refBallastDimmingCurve = this.GetProperty<DaliBallastDimmingCurveType, DaliBallastDimmingCurveType>(DaliGroupBlock.RefBallastDimmingCurve);
            // The casts assume these properties are Int64DesignTimeBlockProperty instances and
            // throw otherwise.
            this.refBallastTemperatureMin = (Int64DesignTimeBlockProperty)this.GetProperty<long, long>(DaliGroupBlock.RefBallastTemperatureMin);
            this.refBallastTemperatureMax = (Int64DesignTimeBlockProperty)this.GetProperty<long, long>(DaliGroupBlock.RefBallastTemperatureMax);

            SetPropertyValue(DaliGroupBlock.DaliSceneSetups, DaliSceneSetupList.CreateDefaultList());
            
            List<DaliDevice> ballasts;

            var scenes = this.GetProperty<DaliSceneSetupList, DaliSceneSetupList>(DaliGroupBlock.DaliSceneSetups);
            if (scenes.Value != null)
            {
                // Clear empties the list, so the loop always starts at 0 and adds scenes 0 through
                // 15, which is 16 defaults whatever CreateDefaultList produced.
                scenes.Value.Clear();
                for (int i = scenes.Value.Count; i < 16; i++)
                {
                    scenes.Value.Add(DaliSceneSetup.CreateDefaultDaliSceneSetup(i));
                }
            }

            // currentVariables is still empty here, so every variable extracted from the default
            // scenes is treated as added and gets an input.
            UpdateVariables();
            
            // Only group members whose type is DaliBallast are offered; the first one becomes the
            // selection, or null if there is none.
            ballasts = GetBallastsFromDaliModel();
            this.referenceBallast.Value = ballasts.Count > 0 ? ballasts[0] : null;
            ((DesignTimeBlockProperty<DaliDevice>)this.referenceBallast).UpdateAvailableValues(ballasts);
            // Called directly because the PropertyChanged handler that would normally run it is
            // only subscribed further down.
            this.UpdateReferenceBallast();

            // These four subscriptions are matched one for one by the removals in OnDestroy.
            this.linkingBlockRepository.DeviceDetailsChanged += this.OnDeviceChangedIbmRepositoryChanged;
            this.systemModel.AttributeChanged += OnDeviceChanged;
            this.referenceBallast.PropertyChanged += ReferenceBallast_PropertyChanged;
            ext.DaliGroupMemberChanged += OnDaliGroupMemberChanged;
        }

        /// <inheritdoc />
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ext.DaliGroupMemberChanged -= OnDaliGroupMemberChanged;
            this.referenceBallast.PropertyChanged -= ReferenceBallast_PropertyChanged;
            this.linkingBlockRepository.DeviceDetailsChanged -= this.OnDeviceChangedIbmRepositoryChanged;
            this.systemModel.AttributeChanged -= OnDeviceChanged;
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Descriptors are compared by reference. Scene edits rebuild the inputs, and a new
            // target rebuilds the ballast list.
            if (property.Descriptor == DaliGroupBlock.DaliSceneSetups)
            {
                this.UpdateVariables();
            }
            else if (property.Descriptor == ScriptingBlockPropertyManager.TargetId)
            {
                this.UpdateBallastList();
            }
        }

        private void OnDaliGroupMemberChanged(object sender, GroupMemberEventArgs e)
        {
            UpdateBallastList();
        }

        /// <summary>
        /// Methode returns a list of the DALI ballasts of the target group.
        /// </summary>
        private List<DaliDevice> GetBallastsFromDaliModel()
        {
            // Unlike UpdateBallastList, this reads devices from linkingBlockRepository.Model and
            // keeps only the DaliBallast type. An empty TargetId gives an empty list, and
            // Guid.Parse throws on a TargetId that is not a GUID.
            List<DaliDevice> ballasts = new List<DaliDevice>();
            if (ext != null )
            {
                if (string.IsNullOrEmpty(TargetId))
                {
                    return ballasts;
                }

                var groupMembers = ext.GetDeviceIdsFromGroup(Guid.Parse(TargetId));

                foreach (var groupMemberId in groupMembers)
                {
                    ISystemDevice systemDevice = linkingBlockRepository.Model.GetDevice(groupMemberId);
                    if (systemDevice.Type == DaliBallastType.DaliBallast)
                    {
                        ballasts.Add(new DaliDevice(systemDevice.ID, systemDevice.Name));
                    }
                }
            }

            return ballasts;
        }

        /// <summary>
        /// Updates the list of ballasts of the target group
        /// </summary>
        private void UpdateBallastList()
        {
            if (ext != null)
            {
                if (!string.IsNullOrEmpty(TargetId))
                {
                    // Keeps the current selection if its ID is still among the group members;
                    // otherwise it moves to the first member.
                    var groupMembers = ext.GetDeviceIdsFromGroup(new Guid(TargetId));
                    var deviceList = new List<DaliDevice>();
                    // Guid.Empty stands for no selection, so found stays false unless a device has
                    // an empty ID.
                    var selectedDeviceId = referenceBallast.Value != null ? referenceBallast.Value.ID : Guid.Empty;
                    bool found = false;

                    foreach (var groupMemberId in groupMembers)
                    {
                        // Members that the system model cannot resolve are skipped; no type filter
                        // is applied here.
                        var systemDevice = systemModel.GetDevice(groupMemberId);
                        if (systemDevice != null)
                        {
                            var dev = new DaliDevice(systemDevice.ID, systemDevice.Name);

                            if (systemDevice.ID == selectedDeviceId)
                            {
                                found = true;
                            }

                            deviceList.Add(dev);
                        }
                    }

                    ((DesignTimeBlockProperty<DaliDevice>)this.referenceBallast).UpdateAvailableValues(deviceList);
                    // For example, if the selection is X and the group now holds [A, B], found is
                    // false and the selection becomes A. An empty group gives null.
                    if ( !found )
                    {
                        if (deviceList.Count == 0)
                        {
                            referenceBallast.Value = null;
                        }

                        referenceBallast.Value = deviceList.Count == 0 ? null : deviceList[0];
                    }
                    // Runs even when the selection was kept and no value was assigned, so the
                    // copied attributes always match the current device.
                    this.UpdateReferenceBallast();
                }
                else
                {
                    ((DesignTimeBlockProperty<DaliDevice>)referenceBallast).UpdateAvailableValues(null);
                    referenceBallast.Value = null;
                }
            }
        }

        private void ReferenceBallast_PropertyChanged(object sender, DesignTimeBlockPropertyEventArgs e)
        {
            this.UpdateReferenceBallast();
        }

        private void OnDeviceChanged(object se, AttributeEventArgs e)
        {
            // Each guard returns early, so only attribute changes on the currently selected
            // ballast reach the assignments below, and attributes other than the four shown are
            // ignored.
            if (e?.Attribute?.Owner == null)
            {
                return;
            }

            if (e.Attribute.Owner.Type != DaliBallastType.DaliBallast)
            {
                return;
            }

            if (referenceBallast?.Value == null)
            {
                return;
            }

            if (referenceBallast.Value.ID != e.Attribute.Owner.ID)
            {
                return;
            }

            if (e.Attribute.Descriptor.Identifier == DaliBallastType.AttributeColorType.Identifier)
            {
                refBallastColorType.SetValue((DaliBallastColorType)e.Attribute.GetValue());
            }
            else if (e.Attribute.Descriptor.Identifier == DaliBallastType.AttributeDimmingCurve.Identifier)
            {
                refBallastDimmingCurve.Value = (DaliBallastDimmingCurveType)e.Attribute.GetValue();
            }
            else if (e.Attribute.Descriptor.Identifier == DaliBallastType.AttributeColorTemperatureMin.Identifier)
            {
                // Convert.ToInt64 accepts boxed numeric values of other widths, not only long.
                refBallastTemperatureMin.Value = Convert.ToInt64(e.Attribute.GetValue());
            }
            else if (e.Attribute.Descriptor.Identifier == DaliBallastType.AttributeColorTemperatureMax.Identifier)
            {
                refBallastTemperatureMax.Value = Convert.ToInt64(e.Attribute.GetValue());
            }
        }
        
        /// <summary>
        /// Acts only when the renamed asset is the selected ballast. The selection is cleared and
        /// then set to a new DaliDevice with the same ID and the new name, and the matching entry
        /// in AvailableValues is renamed in place.
        /// </summary>
        private void OnDeviceChangedIbmRepositoryChanged(object se, AssetNameChangedEventArgs e)
        {
            DaliDevice d = (DaliDevice)referenceBallast.GetValue();
            var selectedId = d != null ? d.ID : Guid.Empty;

            if (selectedId == e.Id)
            {
                foreach (DaliDevice ballast in referenceBallast.AvailableValues)
                {
                    if (ballast.ID == selectedId)
                    {
                        this.referenceBallast.SetValue(null);
                        this.referenceBallast.SetValue(new DaliDevice(e.Id, e.Name));
                        ballast.Name = e.Name;
                        break;
                    }
                }
            }
        }
        #region Reference Ballast
        private void UpdateReferenceBallast()
        {
            ISystemDevice d = null;

            // Fallbacks are CwTunable, Logarithmic, 2000 and 20000. All four are used when nothing
            // is selected, when the device is not found, or when it is not a DaliBallast.
            DaliDevice dev = referenceBallast.Value;
            if (dev != null)
            {
                d = systemModel.GetDevice(dev.ID);
            }

            if (d != null && d.Type == DaliBallastType.DaliBallast)
            {
                IAttributeAccessorBase attr;

                // A ballast without one of the four attributes takes the fallback value of it.
                attr = d.FindAttribute(DaliBallastType.AttributeColorType.Identifier);
                this.refBallastColorType.Value = attr != null ? (DaliBallastColorType)attr.GetValue() : DaliBallastColorType.CwTunable;

                attr = d.FindAttribute(DaliBallastType.AttributeDimmingCurve.Identifier);
                refBallastDimmingCurve.Value = attr != null ? (DaliBallastDimmingCurveType)attr.GetValue() : DaliBallastDimmingCurveType.Logarithmic;

                attr = d.FindAttribute(DaliBallastType.AttributeColorTemperatureMin.Identifier);
                this.refBallastTemperatureMin.Value = attr != null ? Convert.ToInt64(attr.GetValue()) : 2000;

                attr = d.FindAttribute(DaliBallastType.AttributeColorTemperatureMax.Identifier);
                this.refBallastTemperatureMax.Value = attr != null ? Convert.ToInt64(attr.GetValue()) : 20000;
            }
            else
            {
                refBallastColorType.Value = DaliBallastColorType.CwTunable;
                refBallastDimmingCurve.Value = DaliBallastDimmingCurveType.Logarithmic;
                refBallastTemperatureMin.Value = 2000;
                refBallastTemperatureMax.Value = 20000;
            }
        }
        #endregion

        /// <summary>
        /// Update the variables/ inputs
        /// </summary>
        private void UpdateVariables()
        {
            // Diff example: with currentVariables {a, b} and scenes yielding {b, c}, the added set
            // is {c}, the removed set is {a}, and currentVariables becomes {b, c}.
            addedVariables.Clear();
            removedVariables.Clear();
            var scenes = this.GetProperty<DaliSceneSetupList, DaliSceneSetupList>(DaliGroupBlock.DaliSceneSetups);
            var variables = DaliSceneSetupList.ValidateFormulasAndExtractVariables(scenes?.Value);

            foreach (var variable in variables)
            {
                if (!currentVariables.Contains(variable))
                {
                    addedVariables.Add(variable);
                }
            }

            foreach (var variable in currentVariables)
            {
                if (!variables.Contains(variable))
                {
                    removedVariables.Add(variable);
                }
            }

            currentVariables = variables;
            // The fields are passed in; the parameters have the same names and shadow them inside
            // the method.
            UpdateInterchangableInputs(removedVariables, addedVariables);
        }

        private void UpdateInterchangableInputs(in HashSet<string> removedVariables, in HashSet<string> addedVariables)
        {
            var removeInterchangableInputs = new List<IDesignTimeInterchangeableInput>();

            foreach (var removedVariable in removedVariables)
            {
                // Inputs are matched by Identifier, which is the variable name given when the
                // input was created below. They are collected first and removed after the loop, so
                // the list is not changed while it is being walked.
                for (int i = 0; i < this.InterchangeableInputs.Count; i++)
                {
                    var modifiedInterchangableInput = this.InterchangeableInputs[i];
                    if (modifiedInterchangableInput.Identifier == removedVariable)
                    {
                        removeInterchangableInputs.Add(modifiedInterchangableInput);
                    }
                }
            }
            this.RemoveInterchangeableInputs(removeInterchangableInputs);


            var newInterchangableInputs = new List<InterchangeableInputDescriptor>();
            foreach (var addedVariable in addedVariables)
            {
                // Each new input pairs a single-value double port, allowed in both modes and with
                // unqueued values, with a double property that defaults to 0 and is restricted to
                // the DALI intensity data type.
                var newPortDescriptor = new DoublePortDescriptor(
                    identifier: addedVariable,
                    displayName: addedVariable,
                    direction: PortDirection.In,
                    portModes: AllowedPortModes.Both,
                    category: null,
                    minimumVectorSize: 1,
                    maximumVectorSize: 1);
                newPortDescriptor.AddAttributes(new PortInputValuesUnqueuedAttribute());

                newInterchangableInputs.Add(
                    new InterchangeableInputDescriptor(
                        newPortDescriptor,
                        new DoubleBlockPropertyDescriptor(
                            addedVariable,
                            addedVariable,
                            0,
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            "A variable used in the DALI scene.",
                            null,
                            (new List<IBlockDataType>() { Torverex.Modules.Dali.DaliBlockDataTypes.DaliIntensityDataType }).ToArray()),
                        InterchangeableInputType.Port));
            }

            // New inputs are added only after the stale ones have been removed.
            this.AddInterchangeableInputs(this.CreateDesignTimeInterchangableInputs(newInterchangableInputs));
        }
    }
}
