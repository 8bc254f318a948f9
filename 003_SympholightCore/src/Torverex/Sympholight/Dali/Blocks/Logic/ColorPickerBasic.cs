/*
 * Runs a color-picker workflow block that keeps itself in step with an on-screen basic color
 * picker label and publishes the chosen color to output ports. The runtime block listens to the
 * label's PropertyChanged event and merges each color the user picks into a label-side model, with
 * per-component change flags. On each timer tick that label-side model is merged into the
 * block-side model, the label is set to the result, and the color output plus each changed 0–255
 * component output is written. Connections to the color or component inputs copy the source's
 * current value straight onto the label, and visibility is mirrored between the Visible property,
 * its ports and the label. The factory builds a runtime block only after finding the matching
 * design-time block, whose target id names the label.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Torverex.Base.Utils;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using Torverex.Scripting.Compatibility;
using Torverex.Sympholight.Dali.Blocks.Logic;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace Torverex.Sympholight.Dali.Blocks.Logic
{
    #region Generic Base

    /// <summary>
    /// Design-time counterpart of the block; it adds nothing to TargetBasedDesignTimeBlock and only
    /// forwards its constructor arguments.
    /// </summary>
    internal class ColorPickerBasicWithoutAlphaDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        #region Constructors

        public ColorPickerBasicWithoutAlphaDesignTimeBlock(IDesignTimeWorkflowModel workflow, IBlockType blockType, string name, double x, double y, Guid parent, Guid id, WorkflowScheduleModes scheduleMode, Guid logicalParent)
            : base(workflow, blockType, name, x, y, parent, id, scheduleMode, logicalParent)
        {
        }

        #endregion
    }

    /// <summary>
    /// Mutable state is two color models: one fed by label events and one that ticks publish from.
    /// Ticks copy the first into the second and then write the label and outputs.
    /// </summary>
    internal sealed class ColorPickerBasicWithoutAlphaRuntimeBlock : ObjectBasedRuntimeBlock<RuntimeBasicColorPickerWithoutAlpha>
    {
        #region Fields

        /// <summary>
        /// Maps a 0–255 component to the 0..1 float range of the color, e.g. 51 × (1/255) = 0.2.
        /// </summary>
        private const float FloatAsIntConversionFactor = 1.0f / 255.0f;
        /// <summary>
        /// Smallest float difference counted as a component change; one byte step (1/255 ≈ 0.0039)
        /// is well above it, so every whole-step change counts.
        /// </summary>
        private const float IntAsFloatComparisonDifferenceThreshold = 0.001f;

        /// <summary>
        /// Input ports resolved once when the block is built, by their descriptors on the block
        /// type.
        /// </summary>
        private readonly RuntimeDataPort<ProPhotoColor> _dataPortToSetColor;
        private readonly RuntimeDataPort<long> _dataPortToSetRedValue;
        private readonly RuntimeDataPort<long> _dataPortToSetGreenValue;
        private readonly RuntimeDataPort<long> _dataPortToSetBlueValue;
        private readonly RuntimeDataPort<long> _dataPortToSetAlphaValue;

        /// <summary>
        /// Set by OnInitialized so the next tick that finds a label pushes the color and every
        /// component output even when nothing changed. It is cleared only at the end of that tick.
        /// </summary>
        private bool _firstTimerTick = false;
        /// <summary>
        /// Counter value, in microseconds, before which color changes reported by the label are
        /// ignored. At 0 no window is active for any later counter reading.
        /// </summary>
        private long _stopUpdateColorFromPropertyTimestamp = 0;

        // Internal Color model for the associated BasicColorPicker instance
        private BasicColorPickerColor _internalColorModel;
        // Internal Color model for the label that shows the BasicColorPicker info
        private BasicColorPickerColor _labelInternalColorModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Resolves the input ports, starts both color models at black, and subscribes to the
        /// label's property changes when the label object resolved. The label is reached through
        /// the labelName passed to the base.
        /// </summary>
        public ColorPickerBasicWithoutAlphaRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized parentRuntimeBlock, RuntimeContent runtimeContent, Guid blockId, object designTimeObject, string labelName, WorkflowScheduleModes scheduleMode, Guid logicalParentBlockId)
            : base(workflowModel, parentRuntimeBlock,
                   ColorPickerBasicWithoutAlphaWorkflowBlockType.Type, runtimeContent, blockId, designTimeObject, scheduleMode, logicalParentBlockId, labelName)
        {
            _dataPortToSetColor = (RuntimeDataPort<ProPhotoColor>)GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortColor);
            _dataPortToSetRedValue = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortRedValue);
            _dataPortToSetGreenValue = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortGreenValue);
            _dataPortToSetBlueValue = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortBlueValue);
            _dataPortToSetAlphaValue = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortAlphaValue);

            // Sets black as initial color
            _internalColorModel.Color = ProPhotoColors.Black; ;
            // Both models start with the same color and default flags, so only a real label change
            // or the first tick makes the timer branch run.
            _labelInternalColorModel.Color = ProPhotoColors.Black; ;


            // Update UI every time workflow gets initialized
            if (this.LabelObject != null)
            {
                // The handler must be removed again in OnDestroy, or the label keeps a reference
                // to this block.
                this.LabelObject.PropertyChanged += OnLabelPropertyChanged;
            }
        }

        #endregion

        #region Overriden methods from base class

        protected override void OnDestroy()
        {
            if (this.LabelObject != null)
            {
                // Detaching before base teardown stops label events from reaching a block that is
                // being destroyed.
                this.LabelObject.PropertyChanged -= OnLabelPropertyChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// When the Visible property is created, its value is copied to the visible data port so
        /// the port matches design-time settings from the start.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property); ;

            if (property.Descriptor.Identifier == ColorPickerBasicWithoutAlphaWorkflowBlockType.PropertyVisible.PropertyDescriptor.Identifier)
            {
                // Hard cast: the Visible property is expected to be a bool property here.
                RuntimeBlockProperty<bool> visibleProperty = (RuntimeBlockProperty<bool>)property;
                RuntimeDataPort<bool> visibleDataPort = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortVisible);
                if (visibleDataPort != null)
                {
                    visibleDataPort.SetValueFromOwner(this, visibleProperty.Value);
                }
            }
        }

        /// <summary>
        /// When the port behind the Visible property is created, its current value seeds the
        /// visible data port. Otherwise that port would only hold its default value.
        /// </summary>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            if (port.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.PropertyVisible.PortDescriptor)
            {
                if (port is RuntimeDataPort portAsDataPort)
                {
                    RuntimeDataPort<bool> dataPortToSetVisible = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortVisible);
                    if (dataPortToSetVisible != null)
                    {
                        // We initialize value for DataPortToSetVisible (which is different than using default value)
                        dataPortToSetVisible.SetValueFromOwner(this, portAsDataPort.CurrentValue);
                    }
                }
            }
        }

        /// <summary>
        /// Arms the first-tick flag and the 200 ms window in which label color events are ignored,
        /// then seeds the visible port.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            _firstTimerTick = true;

            // Label color events arriving within this window are dropped in
            // OnLabelPropertyChanged, so the first ticks publish the block's own color.
            StartTimerToAvoidUpdateColorFromProperty();

            // Set initial value for visible-port depending on "Visible" property (which was possibly assigned at design time)
            RuntimeDataPort<bool> visibleDataPort = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortVisible);
            RuntimeProperty labelPropertyVisible = LabelObject?.GetProperty(ApRect.PropertyVisible);
            if (visibleDataPort != null)
            {
                // Prefers the label's own Visible value; if the label or that property is missing,
                // the port is re-set to its current value.
                visibleDataPort.SetValueFromOwner(this, labelPropertyVisible != null ? labelPropertyVisible.Value : visibleDataPort.CurrentValue);
            }
        }

        /// <summary>
        /// Runs only when the two models differ or this is the first tick after initialization. It
        /// copies the label-side model into the block-side model, sets the label, and writes
        /// outputs.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);

            // Skips all work on ticks where no label color was merged since the last one.
            if (_labelInternalColorModel.Equals(_internalColorModel) == false || _firstTimerTick)
            {
                RuntimeBasicColorPickerWithoutAlpha colorLabel = LabelObject;
                // With no label, nothing is published and _firstTimerTick stays set for a later
                // tick.
                if (colorLabel != null)
                {
                    // Sets internal color model and set label color to match internal color
                    UpdateInternalColorModel(ref _internalColorModel, _labelInternalColorModel);
                    // The label is set back to the merged color each time, even when no component
                    // moved past the threshold.
                    colorLabel.SetColor(_internalColorModel.Color);

                    // Any flag set by the merge means at least one component moved by more than
                    // 0.001. The whole color output is then rewritten once, before the
                    // per-component outputs.
                    if (_internalColorModel.RedHasChanged || _internalColorModel.GreenHasChanged || _internalColorModel.BlueHasChanged || _internalColorModel.AlphaHasChanged || _firstTimerTick)
                    {
                        // Update output port that represent color, only when any color component has changed
                        RuntimeDataPort dataPortToSetColor = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.OutputDataPortColor) as RuntimeDataPort;
                        dataPortToSetColor?.SetValueFromOwner(this, _internalColorModel.Color);
                    }

                    //Update output ports related to color components, only for those components that have changed
                    long value;

                    if (_internalColorModel.RedHasChanged || _firstTimerTick)
                    {
                        // Converts 0..1 to 0–255 by truncation: 1.0 gives 255 and 0.5 gives 127.5,
                        // which becomes 127.
                        value = (byte)(_internalColorModel.Color.R * 255.0f);
                        // Clearing the flag means red is republished only after a later merge
                        // finds a real change in it.
                        _internalColorModel.RedHasChanged = false;
                        GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.OutputDataPortRedValue)?.SetValueFromOwner(this, value);
                    }

                    if (_internalColorModel.GreenHasChanged || _firstTimerTick)
                    {
                        value = (byte)(_internalColorModel.Color.G * 255.0f);
                        _internalColorModel.GreenHasChanged = false;
                        GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.OutputDataPortGreenValue)?.SetValueFromOwner(this, value);
                    }

                    if (_internalColorModel.BlueHasChanged || _firstTimerTick)
                    {
                        value = (byte)(_internalColorModel.Color.B * 255.0f);
                        _internalColorModel.BlueHasChanged = false;
                        GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.OutputDataPortBlueValue)?.SetValueFromOwner(this, value);
                    }

                    if (_internalColorModel.AlphaHasChanged || _firstTimerTick)
                    {
                        value = (byte)(_internalColorModel.Color.A * 255.0f);
                        _internalColorModel.AlphaHasChanged = false;
                        GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.OutputDataPortAlphaValue)?.SetValueFromOwner(this, value);
                    }
                    // The forced first publish is done, so later ticks publish only the components
                    // flagged by the merge.
                    _firstTimerTick = false;
                }
            }
        }

        /// <summary>
        /// When an input is wired, reads the source port's current value at once and shows it on
        /// the label. It updates only the block-side model and writes no output port here.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            RuntimeBasicColorPickerWithoutAlpha colorLabel = LabelObject;
            if (colorLabel != null)
            {
                if (connection.InPort.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortColor)
                {
                    // A whole-color source copies all four components unchanged.
                    if (connection.OutPort is RuntimeDataPort<ProPhotoColor> outPortForR)
                    {
                        _internalColorModel.Color.R = outPortForR.CurrentValue.R;
                        _internalColorModel.Color.G = outPortForR.CurrentValue.G;
                        _internalColorModel.Color.B = outPortForR.CurrentValue.B;
                        _internalColorModel.Color.A = outPortForR.CurrentValue.A;
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortRedValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForR)
                    {
                        // Long inputs are clamped and scaled: 300 becomes 255 and then 1.0, -20
                        // becomes 0.0, and 51 becomes 0.2.
                        _internalColorModel.Color.R = FloatAsIntConversionFactor * ClampToByte(outPortForR.CurrentValue); ;
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortGreenValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForG)
                    {
                        _internalColorModel.Color.G = FloatAsIntConversionFactor * ClampToByte(outPortForG.CurrentValue);
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortBlueValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForB)
                    {
                        _internalColorModel.Color.B = FloatAsIntConversionFactor * ClampToByte(outPortForB.CurrentValue);
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortAlphaValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForA)
                    {
                        _internalColorModel.Color.A = FloatAsIntConversionFactor * ClampToByte(outPortForA.CurrentValue);
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithoutAlphaWorkflowBlockType.PropertyVisible.PortDescriptor)
                {
                    // Wiring the Visible port applies the current visibility, read through
                    // GetVisibleValue, to the label.
                    colorLabel.SetVisibility(GetVisibleValue());
                }
            }
        }

        /// <summary>
        /// Forwards changes of the Visible property to the label; other properties need nothing
        /// beyond the base handling.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            RuntimeBasicColorPickerWithoutAlpha label = LabelObject;
            if (label != null)
            {
                if (property.Descriptor.Identifier == ColorPickerBasicWithoutAlphaWorkflowBlockType.PropertyVisible.PropertyDescriptor.Identifier)
                {
                    RuntimeBlockProperty<bool> propertyToCheckChange = property as RuntimeBlockProperty<bool>;
                    if (propertyToCheckChange != null)
                    {
                        label.SetVisibility(propertyToCheckChange.Value);
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Merges colorToCheck into colorToUpdate. Each flag is true only when the source flag was
        /// set and that component differs by more than 0.001, and all four components are copied in
        /// every case. Example: 0.5 against 0.5004 gives false but still copies 0.5004, while 0.5
        /// against 0.6 gives true.
        /// </summary>
        private static void UpdateInternalColorModel(ref BasicColorPickerColor colorToUpdate, BasicColorPickerColor colorToCheck)
        {
            colorToUpdate.RedHasChanged = colorToCheck.RedHasChanged && Math.Abs(colorToUpdate.Color.R - colorToCheck.Color.R) > IntAsFloatComparisonDifferenceThreshold;
            colorToUpdate.GreenHasChanged = colorToCheck.GreenHasChanged && Math.Abs(colorToUpdate.Color.G - colorToCheck.Color.G) > IntAsFloatComparisonDifferenceThreshold;
            colorToUpdate.BlueHasChanged = colorToCheck.BlueHasChanged && Math.Abs(colorToUpdate.Color.B - colorToCheck.Color.B) > IntAsFloatComparisonDifferenceThreshold;
            colorToUpdate.AlphaHasChanged = colorToCheck.AlphaHasChanged && Math.Abs(colorToUpdate.Color.A - colorToCheck.Color.A) > IntAsFloatComparisonDifferenceThreshold;
            colorToUpdate.Color.R = colorToCheck.Color.R;
            colorToUpdate.Color.G = colorToCheck.Color.G;
            colorToUpdate.Color.B = colorToCheck.Color.B;
            colorToUpdate.Color.A = colorToCheck.Color.A;
        }

        /// <summary>
        /// Starts a period in which we need to have some "rest" with color of label to avoid receiving a labelProperty.Value
        ///     that could make UI be confused about what we ask it get back (message loop processing ins't fast enough
        ///     and blinking may occur).
        /// </summary>
        private void StartTimerToAvoidUpdateColorFromProperty()
        {
            // The deadline is 200 ms after the current counter reading, kept in the counter's
            // microsecond units.
            _stopUpdateColorFromPropertyTimestamp = HighResolutionCounter.AddMilliSecondsToMicros(HighResolutionCounter.MicrosValue, 200);
        }

        /// <summary>
        /// Indicates if it is still necessary to avoid updating color from value received by label property.
        /// </summary>
        private bool MustAvoidUpdateColorFromProperty()
        {
            // True while the counter is still below the deadline set in
            // StartTimerToAvoidUpdateColorFromProperty.
            return _stopUpdateColorFromPropertyTimestamp > HighResolutionCounter.MicrosValue;
        }

        /// <summary>
        /// It gets called when something has changed on label (visible, color...) from content-object level.
        /// </summary>
        /// <param name="sender">Object-sender (we do not use it)</param>
        /// <param name="e">Arguments related to that change on label</param>
        private void OnLabelPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            RuntimeBasicColorPickerWithoutAlpha colorLabel = LabelObject;

            // Only if event came from current label object is that we have to handle it (cannot receive events from other objects so far)
            if (colorLabel != null && (colorLabel == e.Value.OwnerObject))
            {
                // Handles changes on visibility
                if (e.Value.Description == ApRect.PropertyVisible)
                {
                    RuntimeDataPort<bool> dataPortToSetVisible = GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.DataPortVisible);
                    if (dataPortToSetVisible != null)
                    {
                        RuntimeProperty property = e.Value;
                        // A visibility change on the label is written to the visible data port.
                        dataPortToSetVisible.SetValueFromOwner(this, property.Value);
                    }
                }
                // Handles changes on color
                else if (e.Value.Description == ApBasicColorPicker.PropertyColor)
                {
                    // During the window after initialization a reported color is dropped entirely,
                    // not queued.
                    if (MustAvoidUpdateColorFromProperty() == false)
                    {
                        RuntimeProperty propertyColor = e.Value;
                        // Values that are not a ProPhotoColor are ignored.
                        if (propertyColor.Value is ProPhotoColor)
                        {
                            // All flags are set, so the merge decides each component only by its
                            // actual difference from the last label color.
                            BasicColorPickerColor basicColorPickerColorProperty = new BasicColorPickerColor()
                            {
                                Color = (ProPhotoColor)propertyColor.Value,
                                RedHasChanged = true,
                                GreenHasChanged = true,
                                BlueHasChanged = true,
                                AlphaHasChanged = true,
                            };
                            // Merged into the label-side model only; the next tick sees the models
                            // differ and carries the change to the label and outputs.
                            UpdateInternalColorModel(ref _labelInternalColorModel, basicColorPickerColorProperty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Visible property's value if it exists, otherwise the current value of the
        /// port behind that property, and true when neither exists.
        /// </summary>
        private bool GetVisibleValue()
        {
            bool visibleValue = true;

            RuntimeBlockProperty<bool> visibleProperty = GetProperty(ColorPickerBasicWithoutAlphaWorkflowBlockType.PropertyVisible.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (visibleProperty != null)
            {
                visibleValue = visibleProperty.Value;
            }
            else
            {
                RuntimeDataPort<bool> visibleDataPort = (RuntimeDataPort<bool>)GetPort(ColorPickerBasicWithoutAlphaWorkflowBlockType.PropertyVisible.PortDescriptor);
                if (visibleDataPort != null)
                {
                    visibleValue = visibleDataPort.CurrentValue;
                }
            }

            return visibleValue;
        }

        /// <summary>
        /// Clamps a long to 0–255: -5 gives 0, 300 gives 255, and 128 stays 128.
        /// </summary>
        private static byte ClampToByte(long value)
        {
            if (value < 0)
                return 0;

            if (value > 255)
                return 255;

            return (byte)value;
        }

        #endregion
    }

    /// <summary>
    /// Builds runtime blocks for this block type from the content and the design-time workflow
    /// given at construction.
    /// </summary>
    internal sealed class ColorPickerBasicWithoutAlphaRuntimeBlockFactory : RuntimeBlockFactory
    {
        #region Fields

        private readonly RuntimeContent _runtimeContent;
        private readonly IDesignTimeWorkflowModel _workflow;

        #endregion

        #region Constructors

        public ColorPickerBasicWithoutAlphaRuntimeBlockFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel workflow)
            : base(ColorPickerBasicWithoutAlphaWorkflowBlockType.Type)
        {
            _runtimeContent = runtimeContent;
            _workflow = workflow;
        }

        #endregion

        #region Overriden methods from base class

        /// <summary>
        /// Looks up the design-time block by id and passes its TargetId as the label name. It
        /// returns null when no design-time block has that id.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized parentRuntimeBlock, Guid blockId, object designTimeObject, WorkflowScheduleModes scheduleMode, Guid logicalParentBlockId)
        {
            ColorPickerBasicWithoutAlphaRuntimeBlock runtimeBlock = null;

            // Resolve design time name
            IDesignTimeBlock designTimeBlock = _workflow.FindBlockByBlockId(blockId);
            if (designTimeBlock != null)
            {
                runtimeBlock = new ColorPickerBasicWithoutAlphaRuntimeBlock(workflowModel, parentRuntimeBlock, _runtimeContent, blockId, designTimeObject, designTimeBlock.TargetId, scheduleMode, logicalParentBlockId);
            }

            return runtimeBlock;
        }

        #endregion
    }

    #endregion

}
