/*
 * Design-time side of the White Cool Shift block. A change to UseManualMixColor swaps L1 and L2
 * for the three manual-mix properties, or back. A change to MinInput or MaxInput puts the two in
 * order and clamps the MinInputPort property value into the new range. Changes to the mix
 * parameters refresh the caption. It also records the MinInputPort property value when that input
 * starts changing type while in Property mode.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{ 
    using Math = System.Math;

    // This design time block takes care of keeping track of the interchangeable inputs.
    class WCSDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Written in OnInterchangeableInputTypeIsChanging from the property value that was current
        /// before the type switch.
        /// </summary>
        private double lastMinInputUsedAsInputValue;

        public WCSDesignTimeBlock(IDesignTimeWorkflowModel model, double screenPosX, double screenPosY, Guid idInWorkflow, Guid idOnWorkflowSurface, WorkflowScheduleModes scheduleMode, Guid sDSRef)
            : base(model, WCSBlockType.Type, screenPosX, screenPosY, idInWorkflow, idOnWorkflowSurface, scheduleMode, sDSRef)
        {
            UpdateDisplayName();
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // Base handling runs before the block-specific reaction.
            base.OnPropertyChanged(property);

            if (property.Descriptor == WCSBlockType.UseManualMixColor)
            {
                // The cast relies on UseManualMixColor being a Boolean descriptor.
                IDesignTimeBlockProperty<bool> prop = (IDesignTimeBlockProperty<bool>)property;
                // Works on a copy of the properties and applies it with a single SetProperties
                // call.
                var properties = new List<IDesignTimeBlockProperty>(Properties);

                if (prop.Value)
                {
                    properties.RemoveAll(p => p.Descriptor == WCSBlockType.L1 || p.Descriptor == WCSBlockType.L2);
                    properties.AddRange(CreateDesignTimeProperties(WCSBlockType.Output1Max, WCSBlockType.Output2Start, WCSBlockType.Offset));
                }
                else
                {
                    properties.RemoveAll(p => p.Descriptor == WCSBlockType.Output1Max || p.Descriptor == WCSBlockType.Output2Start || p.Descriptor == WCSBlockType.Offset);
                    properties.AddRange(CreateDesignTimeProperties(WCSBlockType.L2, WCSBlockType.L1));
                }

                // The caption is refreshed after SetProperties so that it reads the new property
                // set.
                SetProperties(properties);
                UpdateDisplayName();
            }
            else if (property.Descriptor == WCSBlockType.MinInput || property.Descriptor == WCSBlockType.MaxInput)
            {
                // UI Validation.  If the two values are not together, switch them into ranged order.
                IDesignTimeBlockProperty<double> minProperty = GetProperty<double, double>(WCSBlockType.MinInput);
                IDesignTimeBlockProperty<double> maxProperty = GetProperty<double, double>(WCSBlockType.MaxInput);

                // Example: setting MinInput to 80 while MaxInput is 60 gives minValue 60 and
                // maxValue 80, so the two values trade places.
                double minValue = Math.Min(minProperty.Value, maxProperty.Value);
                double maxValue = Math.Max(minProperty.Value, maxProperty.Value);

                // Read before the new limits are written. If no property with this identifier
                // exists, or it is not a double property, no clamping happens.
                IDesignTimeBlockProperty<double> propertyForProperty = FindPropertyByIdentifier(WCSBlockType.MinInputDescriptor.Identifier) as IDesignTimeBlockProperty<double>;
                double interchangeableValue = propertyForProperty != null ? propertyForProperty.Value : 0;

                minProperty.SetValue(minValue);
                maxProperty.SetValue(maxValue);

                // If there is an interchangeable input with the same min value, move it with the input.
                if (propertyForProperty != null)
                {
                    // Clamps into [minValue, maxValue]: with limits 60 and 80, a stored 50 becomes
                    // 60 and 95 becomes 80.
                    propertyForProperty.Value = Math.Min(Math.Max(interchangeableValue, minValue), maxValue);
                }
            }
            else if (property.Descriptor == WCSBlockType.Offset || property.Descriptor == WCSBlockType.L1 || property.Descriptor == WCSBlockType.L2 || property.Descriptor == WCSBlockType.Output1Max || property.Descriptor == WCSBlockType.Output2Start)
            {
                UpdateDisplayName();
            }
        }

        protected override void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
        {
            base.OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);

            // If the parent one was used, save it.
            if (interchangeableInput.InputDescriptor.Equals(WCSBlockType.MinInputDescriptor) && interchangeableInput.CurrentContentType == InterchangeableInputType.Property)
            {
                // The cast relies on the property part of MinInputDescriptor being a double
                // property.
                lastMinInputUsedAsInputValue = ((IDesignTimeBlockProperty<double>)interchangeableInput.CurrentContent).Value;
            }
        }

        private void UpdateDisplayName()
        {
            // Examples: with manual mode off and L1 1 and L2 3, this gives "Color L1 to L3". With
            // manual mode on and values 1, 0 and 0.5, it gives "Mix color (1,0,0.5)", with
            // culture-dependent number formatting.
            TargetDisplayName = (GetPropertyValue<bool, bool>(WCSBlockType.UseManualMixColor)) ? String.Format("Mix color ({0},{1},{2})", GetPropertyValue<double, double>(WCSBlockType.Output1Max),
                                 GetPropertyValue<double, double>(WCSBlockType.Output2Start), GetPropertyValue<double, double>(WCSBlockType.Offset)) : String.Format("Color L{0} to L{1}", GetPropertyValue<Int64, long>(WCSBlockType.L1), GetPropertyValue<Int64, long>(WCSBlockType.L2));
        }
    }
}
