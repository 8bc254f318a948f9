/*
 * Represents one of the four numbered buttons on a glass touch block, starting from the name and
 * toggle flag stored on the block. Setting IsToggleButton rebuilds AvailablePorts and
 * VisiblePorts. Toggle mode offers pressed, toggled on and toggled off. Regular mode offers
 * pressed, short push, long push start and stop, and double press. Both modes also offer LED state
 * unless the LED represents the internal button state. If the chosen mode matches the stored mode,
 * ports go through TryAddToVisiblePortsList; otherwise they go into VisiblePorts directly.
 * UpdateDesignTime writes the toggle flag and name back to the block.
 */
using System;
using Sympholight.Commands;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    public sealed class GlassTouchRegularButton : GlassTouchButton
    {
        /// <summary>
        /// This is a 1-based index from 1 to 4. It is used as the argument to GetButtonName and
        /// SetButtonName, and as a string suffix for every descriptor and port identifier.
        /// </summary>
        private readonly int _buttonIndex;

        public GlassTouchRegularButton(GlassTouchDesignTimeBlock block, int index, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(block, designTimeWorkflowModel, undoRedoManager, focus)
        {
            // Only 1, 2, 3 and 4 pass this check. An index of 0 or 5 throws before any block value
            // is read.
            if (index <= 0 || index > 4)
            {
                throw new ArgumentOutOfRangeException("GlassTouchRegularButton must be created with index numbered 1-4");
            }

            _buttonIndex = index;
            // The name is read once here. Later edits stay local until UpdateDesignTime writes
            // them back.
            _name = _block.GetButtonName(_buttonIndex);
            // This keeps the toggle flag stored on the block, so the setter can compare the newly
            // chosen mode against it.
            _designTimeIsToggleButton = GetPropertyValueFromBlock(GlassTouchBlock.GetIsToggleButtonDescriptor(_buttonIndex.ToString()));
            // Assigning through the setter instead of the field means the port lists are already
            // built when construction ends.
            IsToggleButton = _designTimeIsToggleButton;
        }

        private string _name;
        public override string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private bool _isToggleButton;
        public override bool IsToggleButton
        {
            get
            {
                return _isToggleButton;
            }
            set
            {
                // Both lists are emptied first, so every assignment rebuilds them from nothing,
                // even when the value has not changed.
                AvailablePorts.Clear();
                VisiblePorts.Clear();
                _isToggleButton = value;
                string buttonNumber = _buttonIndex.ToString();
                if (_isToggleButton)
                {
                    // The LED port is skipped when the block says the LED shows the internal
                    // button state. The setting is read from the block again on each assignment.
                    if (!GetPropertyValueFromBlock(GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor(_buttonIndex.ToString())))
                    {
                        var ledState = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetLedStateIdentifier(buttonNumber), "LED State");
                        AvailablePorts.Add(ledState);
                        // The chosen mode here matches the stored toggle mode, so
                        // TryAddToVisiblePortsList decides this port. After a switch from regular
                        // to toggle, the port is added to VisiblePorts directly.
                        if (_designTimeIsToggleButton)
                        {
                            TryAddToVisiblePortsList(ledState);
                        } else
                        {
                            VisiblePorts.Add(ledState);
                        }
                    }

                    var regularButton = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonIsPressedIdentifier(buttonNumber), "Button is pressed");
                    AvailablePorts.Add(regularButton);
                    if (_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(regularButton);
                    }
                    else
                    {
                        VisiblePorts.Add(regularButton);
                    }

                    var toggleOn = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonToggleOnIdentifier(buttonNumber), "Button is toggled on");
                    AvailablePorts.Add(toggleOn);
                    if (_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(toggleOn);
                    }
                    else
                    {
                        VisiblePorts.Add(toggleOn);
                    }

                    var toggleOff = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonToggleOffIdentifier(buttonNumber), "Button is toggled off");
                    AvailablePorts.Add(toggleOff);
                    if (_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(toggleOff);
                    }
                    else
                    {
                        VisiblePorts.Add(toggleOff);
                    }
                }
                else
                {
                    // This mirrors the toggle branch with the stored-mode test inverted. Here the
                    // ports go through TryAddToVisiblePortsList only when the block was stored as
                    // a regular button.
                    if (!GetPropertyValueFromBlock(GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor(_buttonIndex.ToString())))
                    {
                        var ledState = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetLedStateIdentifier(buttonNumber), "LED State");
                        AvailablePorts.Add(ledState);
                        if (!_designTimeIsToggleButton)
                        {
                            TryAddToVisiblePortsList(ledState);
                        }
                        else
                        {
                            VisiblePorts.Add(ledState);
                        }
                    }

                    var regularButton = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonIsPressedIdentifier(buttonNumber), "Button is pressed");
                    AvailablePorts.Add(regularButton);
                    if (!_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(regularButton);
                    }
                    else
                    {
                        VisiblePorts.Add(regularButton);
                    }

                    var shortPush = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonShortPushIdentifier(buttonNumber), "Short Push");
                    AvailablePorts.Add(shortPush);
                    if (!_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(shortPush);
                    }
                    else
                    {
                        VisiblePorts.Add(shortPush);
                    }

                    // The last three ports have no else branch. Example: with a stored toggle flag
                    // of true, setting false leaves VisiblePorts holding LED state (if offered),
                    // pressed and short push. Long push start, long push stop and double press are
                    // then only in AvailablePorts.
                    var longPushStart = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonLongPushStartIdentifier(buttonNumber), "Long Push Start");
                    AvailablePorts.Add(longPushStart);
                    if (!_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(longPushStart);
                    }

                    var longPushStop = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonLongPushStopIdentifier(buttonNumber), "Long Push Stop");
                    AvailablePorts.Add(longPushStop);
                    if (!_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(longPushStop);
                    }

                    var doublePress = new NiceGlassTouchPortIdentifier(GlassTouchBlock.GetButtonDoublePressIdentifier(buttonNumber), "Double Press");
                    AvailablePorts.Add(doublePress);
                    if (!_designTimeIsToggleButton)
                    {
                        TryAddToVisiblePortsList(doublePress);
                    }
                }
            }
        }

        /// <summary>
        /// The local toggle flag and name go back to the block first, then the base update runs.
        /// </summary>
        public override void UpdateDesignTime()
        {
            UpdateBlockValue(GlassTouchBlock.GetIsToggleButtonDescriptor(_buttonIndex.ToString()), _isToggleButton);
            _block.SetButtonName(_buttonIndex, _name);
            base.UpdateDesignTime();
        }
    }
}
