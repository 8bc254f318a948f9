/*
 * Runs the basic color picker block that includes alpha, tying a RuntimeBasicColorPicker label to
 * workflow ports. Color events from the label are merged into a label-side model with
 * per-component change flags; timer ticks then copy that model into the block-side model, repaint
 * the label, and write the color output and each changed 0–255 component output. Wiring an input
 * reads the source's current color or clamped component at once and shows it on the label.
 * Visibility travels between the Visible property, its ports and the label. The factory creates a
 * block only when the design-time workflow contains the block id and uses its target id as the
 * label name.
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
    /// Keeps two color models, one written by label events and one published from on ticks. A tick
    /// merges the first into the second before it touches the label or outputs.
    /// </summary>
    internal sealed class ColorPickerBasicRuntimeBlock : ObjectBasedRuntimeBlock<RuntimeBasicColorPicker>
    {
        #region Fields

        /// <summary>
        /// Scales 0–255 integers into 0..1 floats: 255 × (1/255) = 1.0.
        /// </summary>
        private const float FloatAsIntConversionFactor = 1.0f / 255.0f;
        /// <summary>
        /// Change threshold for float components, below the 1/255 ≈ 0.0039 size of one integer
        /// step.
        /// </summary>
        private const float IntAsFloatComparisonDifferenceThreshold = 0.001f;

        /// <summary>
        /// Input ports looked up once, when the block is constructed.
        /// </summary>
        private readonly RuntimeDataPort<ProPhotoColor> _dataPortToSetColor;
        private readonly RuntimeDataPort<long> _dataPortToSetRedValue;
        private readonly RuntimeDataPort<long> _dataPortToSetGreenValue;
        private readonly RuntimeDataPort<long> _dataPortToSetBlueValue;
        private readonly RuntimeDataPort<long> _dataPortToSetAlphaValue;

        /// <summary>
        /// Forces the first tick after OnInitialized to publish the color and all four components.
        /// It stays set until a tick finds a label.
        /// </summary>
        private bool _firstTimerTick = false;
        /// <summary>
        /// Microsecond counter deadline for ignoring label color events; 0 leaves no window active.
        /// </summary>
        private long _stopUpdateColorFromPropertyTimestamp = 0;

        // Internal Color model for the associated BasicColorPicker instance
        private BasicColorPickerColor _internalColorModel;
        // Internal Color model for the label that shows the BasicColorPicker info
        private BasicColorPickerColor _labelInternalColorModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Looks up the input ports, sets both models to black, and hooks the label's
        /// PropertyChanged when the label exists.
        /// </summary>
        public ColorPickerBasicRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized parentRuntimeBlock, RuntimeContent runtimeContent, Guid blockId, object designTimeObject, string labelName, WorkflowScheduleModes scheduleMode, Guid logicalParentBlockId)
            : base(workflowModel, parentRuntimeBlock,
                   ColorPickerBasicWithAlphaWorkflowBlockType.Type, runtimeContent, blockId, designTimeObject, scheduleMode, logicalParentBlockId, labelName)
        {
            _dataPortToSetColor = (RuntimeDataPort<ProPhotoColor>)GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortColor);
            _dataPortToSetRedValue = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortRedValue);
            _dataPortToSetGreenValue = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortGreenValue);
            _dataPortToSetBlueValue = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortBlueValue);
            _dataPortToSetAlphaValue = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortAlphaValue);

            // Sets black as initial color
            _internalColorModel.Color = ProPhotoColors.Black;
            // Identical starting models keep ticks idle until a label event or the first-tick flag
            // says otherwise.
            _labelInternalColorModel.Color = ProPhotoColors.Black;

            // Update UI every time workflow gets initialized
            if (this.LabelObject != null)
            {
                // Unhooked in OnDestroy so the label stops calling into this block.
                this.LabelObject.PropertyChanged += OnLabelPropertyChanged;
            }
        }

        #endregion

        #region Overriden methods from base class

        protected override void OnDestroy()
        {
            if (this.LabelObject != null)
            {
                // Removed before the base teardown so no label event reaches a block being
                // destroyed.
                this.LabelObject.PropertyChanged -= OnLabelPropertyChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Mirrors the newly created Visible property into the visible data port.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property); ;

            if (property.Descriptor.Identifier == ColorPickerBasicWithAlphaWorkflowBlockType.PropertyVisible.PropertyDescriptor.Identifier)
            {
                // Direct cast; the Visible property is handled as a bool property.
                RuntimeBlockProperty<bool> visibleProperty = (RuntimeBlockProperty<bool>)property;
                RuntimeDataPort<bool> visibleDataPort = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortVisible);
                if (visibleDataPort != null)
                {
                    visibleDataPort.SetValueFromOwner(this, visibleProperty.Value);
                }
            }
        }

        /// <summary>
        /// When the Visible property's port appears, its current value initializes the visible data
        /// port instead of leaving the default.
        /// </summary>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            if (port.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.PropertyVisible.PortDescriptor)
            {
                if (port is RuntimeDataPort portAsDataPort)
                {
                    RuntimeDataPort<bool> dataPortToSetVisible = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortVisible);
                    if (dataPortToSetVisible != null)
                    {
                        // We initialize value for DataPortToSetVisible (which is different than using default value)
                        dataPortToSetVisible.SetValueFromOwner(this, portAsDataPort.CurrentValue);
                    }
                }
            }
        }

        /// <summary>
        /// Arms the forced first publish and a 200 ms window of ignored label color events, then
        /// sets the visible port.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            _firstTimerTick = true;

            // Label color reports in the next 200 ms are discarded by OnLabelPropertyChanged.
            StartTimerToAvoidUpdateColorFromProperty();

            // Set initial value for visible-port depending on "Visible" property (which was possibly assigned at design time)
            RuntimeDataPort<bool> visibleDataPort = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortVisible);
            RuntimeProperty labelPropertyVisible = LabelObject?.GetProperty(ApRect.PropertyVisible);
            if (visibleDataPort != null)
            {
                // Uses the label's Visible value when available; otherwise writes the port's
                // current value back to it.
                visibleDataPort.SetValueFromOwner(this, labelPropertyVisible != null ? labelPropertyVisible.Value : visibleDataPort.CurrentValue);
            }
        }

        /// <summary>
        /// Merges the label-side model into the block-side model, sets the label, and writes
        /// outputs. It runs only when the models differ or a first publish is pending.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);

            // Ticks without a new label color do nothing beyond the base work.
            if (_labelInternalColorModel.Equals(_internalColorModel) == false || _firstTimerTick)
            {
                RuntimeBasicColorPicker colorLabel = LabelObject;
                // Without a label the tick returns early and keeps the first-publish flag for
                // later.
                if (colorLabel != null)
                {
                    // Sets internal color model and set label color to match internal color
                    UpdateInternalColorModel(ref _internalColorModel, _labelInternalColorModel);
                    // The label always receives the merged color in this branch.
                    colorLabel.SetColor(_internalColorModel.Color);

                    // The whole-color output is written once if any component passed the
                    // threshold, or on the first publish.
                    if (_internalColorModel.RedHasChanged || _internalColorModel.GreenHasChanged || _internalColorModel.BlueHasChanged || _internalColorModel.AlphaHasChanged || _firstTimerTick)
                    {
                        // Update output port that represent color, only when any color component has changed
                        RuntimeDataPort dataPortToSetColor = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.OutputDataPortColor) as RuntimeDataPort;
                        dataPortToSetColor?.SetValueFromOwner(this, _internalColorModel.Color);
                    }

                    //Update output ports related to color components, only for those components that have changed
                    long value;

                    if (_internalColorModel.RedHasChanged || _firstTimerTick)
                    {
                        // Truncating conversion to 0–255: 0.2 gives 51 and 0.5 gives 127.
                        value = (byte)(_internalColorModel.Color.R * 255.0f);
                        // Reset so green is written again only when a later merge flags it.
                        _internalColorModel.RedHasChanged = false;
                        GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.OutputDataPortRedValue)?.SetValueFromOwner(this, value);
                    }

                    if (_internalColorModel.GreenHasChanged || _firstTimerTick)
                    {
                        value = (byte)(_internalColorModel.Color.G * 255.0f);
                        _internalColorModel.GreenHasChanged = false;
                        GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.OutputDataPortGreenValue)?.SetValueFromOwner(this, value);
                    }

                    if (_internalColorModel.BlueHasChanged || _firstTimerTick)
                    {
                        value = (byte)(_internalColorModel.Color.B * 255.0f);
                        _internalColorModel.BlueHasChanged = false;
                        GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.OutputDataPortBlueValue)?.SetValueFromOwner(this, value);
                    }

                    if (_internalColorModel.AlphaHasChanged || _firstTimerTick)
                    {
                        value = (byte)(_internalColorModel.Color.A * 255.0f);
                        _internalColorModel.AlphaHasChanged = false;
                        GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.OutputDataPortAlphaValue)?.SetValueFromOwner(this, value);
                    }
                    // The forced first publish has happened, so later ticks write only flagged
                    // components.
                    _firstTimerTick = false;
                }
            }
        }

        /// <summary>
        /// On wiring an input, takes the source port's current value immediately and applies it to
        /// the label. Only the block-side model changes here, and no output is written.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            RuntimeBasicColorPicker colorLabel = LabelObject;
            if (colorLabel != null)
            {
                if (connection.InPort.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.DataPortColor)
                {
                    // A color source supplies all four components as they are.
                    if (connection.OutPort is RuntimeDataPort<ProPhotoColor> outPortForR)
                    {
                        _internalColorModel.Color.R = outPortForR.CurrentValue.R;
                        _internalColorModel.Color.G = outPortForR.CurrentValue.G;
                        _internalColorModel.Color.B = outPortForR.CurrentValue.B;
                        _internalColorModel.Color.A = outPortForR.CurrentValue.A;
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.DataPortRedValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForR)
                    {
                        // Integer inputs are clamped to 0–255 and scaled: 128 gives about 0.502,
                        // and -7 gives 0.
                        _internalColorModel.Color.R = FloatAsIntConversionFactor * ClampToByte(outPortForR.CurrentValue); ;
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.DataPortGreenValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForG)
                    {
                        _internalColorModel.Color.G = FloatAsIntConversionFactor * ClampToByte(outPortForG.CurrentValue);
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.DataPortBlueValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForB)
                    {
                        _internalColorModel.Color.B = FloatAsIntConversionFactor * ClampToByte(outPortForB.CurrentValue);
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.DataPortAlphaValue)
                {
                    if (connection.OutPort is RuntimeDataPort<long> outPortForA)
                    {
                        _internalColorModel.Color.A = FloatAsIntConversionFactor * ClampToByte(outPortForA.CurrentValue);
                        colorLabel.SetColor(_internalColorModel.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == ColorPickerBasicWithAlphaWorkflowBlockType.PropertyVisible.PortDescriptor)
                {
                    // Wiring the Visible port pushes the resolved visibility to the label.
                    colorLabel.SetVisibility(GetVisibleValue());
                }
            }
        }

        /// <summary>
        /// A changed Visible property is applied to the label at once.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            RuntimeBasicColorPicker label = LabelObject;
            if (label != null)
            {
                if (property.Descriptor.Identifier == ColorPickerBasicWithAlphaWorkflowBlockType.PropertyVisible.PropertyDescriptor.Identifier)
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
        /// Sets each change flag only when the source flag is set and the component differs by more
        /// than 0.001, then copies all four components. For example, A 1.0 against 0.0 flags alpha,
        /// while R 0.3 against 0.3005 copies without flagging.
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
            // Deadline set 200 ms past the current counter reading, in microseconds.
            _stopUpdateColorFromPropertyTimestamp = HighResolutionCounter.AddMilliSecondsToMicros(HighResolutionCounter.MicrosValue, 200);
        }

        /// <summary>
        /// Indicates if it is still necessary to avoid updating color from value received by label property.
        /// </summary>
        private bool MustAvoidUpdateColorFromProperty()
        {
            // True until the counter passes the deadline from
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
            RuntimeBasicColorPicker colorLabel = LabelObject;

            // Only if event came from current label object is that we have to handle it (cannot receive events from other objects so far)
            if (colorLabel != null && (colorLabel == e.Value.OwnerObject))
            {
                // Handles changes on visibility
                if (e.Value.Description == ApRect.PropertyVisible)
                {
                    RuntimeDataPort<bool> dataPortToSetVisible = GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.DataPortVisible);
                    if (dataPortToSetVisible != null)
                    {
                        RuntimeProperty property = e.Value;
                        // Label visibility changes flow into the visible data port.
                        dataPortToSetVisible.SetValueFromOwner(this, property.Value);
                    }
                }
                // Handles changes on color
                else if (e.Value.Description == ApBasicColorPicker.PropertyColor)
                {
                    // Color reports inside the suppression window are discarded, not deferred.
                    if (MustAvoidUpdateColorFromProperty() == false)
                    {
                        RuntimeProperty propertyColor = e.Value;
                        // Any non-ProPhotoColor value is skipped.
                        if (propertyColor.Value is ProPhotoColor)
                        {
                            // All flags are true, so whether each component counts as changed
                            // depends only on its difference from the stored label color.
                            BasicColorPickerColor basicColorPickerColorProperty = new BasicColorPickerColor()
                            {
                                Color = (ProPhotoColor)propertyColor.Value,
                                RedHasChanged = true,
                                GreenHasChanged = true,
                                BlueHasChanged = true,
                                AlphaHasChanged = true,
                            };
                            // Only the label-side model is updated; the following tick notices the
                            // mismatch and publishes.
                            UpdateInternalColorModel(ref _labelInternalColorModel, basicColorPickerColorProperty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves visibility from the Visible property, else from that property's port, else
        /// true.
        /// </summary>
        private bool GetVisibleValue()
        {
            bool visibleValue = true;

            RuntimeBlockProperty<bool> visibleProperty = GetProperty(ColorPickerBasicWithAlphaWorkflowBlockType.PropertyVisible.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (visibleProperty != null)
            {
                visibleValue = visibleProperty.Value;
            }
            else
            {
                RuntimeDataPort<bool> visibleDataPort = (RuntimeDataPort<bool>)GetPort(ColorPickerBasicWithAlphaWorkflowBlockType.PropertyVisible.PortDescriptor);
                if (visibleDataPort != null)
                {
                    visibleValue = visibleDataPort.CurrentValue;
                }
            }

            return visibleValue;
        }

        /// <summary>
        /// Limits a long to the byte range: 999 gives 255, -1 gives 0, and 42 stays 42.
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
    /// Creates runtime blocks for this block type using the runtime content and design-time
    /// workflow given at construction.
    /// </summary>
    internal sealed class ColorPickerBasicRuntimeBlockFactory : RuntimeBlockFactory
    {
        #region Fields

        private readonly RuntimeContent _runtimeContent;
        private readonly IDesignTimeWorkflowModel _workflow;

        #endregion

        #region Constructors

        public ColorPickerBasicRuntimeBlockFactory(RuntimeContent runtimeContent, IDesignTimeWorkflowModel workflow)
            : base(ColorPickerBasicWithAlphaWorkflowBlockType.Type)
        {
            _runtimeContent = runtimeContent;
            _workflow = workflow;
        }

        #endregion

        #region Overriden methods from base class

        /// <summary>
        /// Finds the design-time block by id so its TargetId can name the label. It returns null
        /// when the id is not in the workflow.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized parentRuntimeBlock, Guid blockId, object designTimeObject, WorkflowScheduleModes scheduleMode, Guid logicalParentBlockId)
        {
            ColorPickerBasicRuntimeBlock runtimeBlock = null;

            // Resolve design time name
            IDesignTimeBlock designTimeBlock = _workflow.FindBlockByBlockId(blockId);
            if (designTimeBlock != null)
            {
                runtimeBlock = new ColorPickerBasicRuntimeBlock(workflowModel, parentRuntimeBlock, _runtimeContent, blockId, designTimeObject, designTimeBlock.TargetId, scheduleMode, logicalParentBlockId);
            }

            return runtimeBlock;
        }

        #endregion
    }

    #endregion

}
