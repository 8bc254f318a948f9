using Sympholight.Commands;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Editing model for the play/pause button of the GlassTouch T6R panel. The block keeps its
    /// push and toggle ports side by side; the button offers those of its mode.
    /// </summary>
    public sealed class GlassTouchPlayPauseButton : GlassTouchButton
    {
        private bool _isToggleButton;

        public GlassTouchPlayPauseButton(GlassTouchDesignTimeBlock block, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(block, designTimeWorkflowModel, undoRedoManager, focus)
        {
            _designTimeIsToggleButton = GetPropertyValueFromBlock(GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton);
            IsToggleButton = _designTimeIsToggleButton;
        }

        /// <summary>
        /// Rebuilds the port lists for the chosen mode; the ports of a mode other than the stored
        /// one are all shown.
        /// </summary>
        public override bool IsToggleButton
        {
            get { return _isToggleButton; }
            set
            {
                _isToggleButton = value;
                AvailablePorts.Clear();
                VisiblePorts.Clear();
                Add(GlassTouchT6RBlock.ButtonPlayPauseIsPressed.Identifier, "Button is pressed");
                if (value)
                {
                    Add(GlassTouchT6RBlock.ButtonPlayPauseToggleOn.Identifier, "Button is toggled on");
                    Add(GlassTouchT6RBlock.ButtonPlayPauseToggleOff.Identifier, "Button is toggled off");
                }
                else
                {
                    Add(GlassTouchT6RBlock.ButtonPlayPauseShortPush.Identifier, "Short Push");
                    Add(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart.Identifier, "Long Push Start");
                    Add(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop.Identifier, "Long Push Stop");
                    Add(GlassTouchT6RBlock.ButtonPlayPauseDoublePress.Identifier, "Double Press");
                }
            }
        }

        public override void UpdateDesignTime()
        {
            UpdateBlockValue(GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton, _isToggleButton);
            base.UpdateDesignTime();
        }

        private void Add(string identifier, string niceName)
        {
            var port = new NiceGlassTouchPortIdentifier(identifier, niceName);
            AvailablePorts.Add(port);
            if (_isToggleButton == _designTimeIsToggleButton)
            {
                TryAddToVisiblePortsList(port);
            }
            else
            {
                VisiblePorts.Add(port);
            }
        }
    }
}
