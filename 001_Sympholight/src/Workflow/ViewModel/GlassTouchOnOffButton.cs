using Sympholight.Commands;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Editing model for the on/off button of a GlassTouch panel: always a toggle button, with its
    /// LED state input only while the LED does not represent the button's own state.
    /// </summary>
    public sealed class GlassTouchOnOffButton : GlassTouchButton
    {
        public GlassTouchOnOffButton(GlassTouchDesignTimeBlock block, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(block, designTimeWorkflowModel, undoRedoManager, focus)
        {
            _designTimeIsToggleButton = true;
            if (!GetPropertyValueFromBlock(GlassTouchBlock.LedOnOffRepresentsInternalButtonState))
            {
                Add(GlassTouchBlock.LedOnOffState.Identifier, "LED State");
            }
            Add(GlassTouchBlock.ButtonOnOffIsPressed.Identifier, "Button is pressed");
            Add(GlassTouchBlock.ButtonOnOffToggleOn.Identifier, "Button is toggled on");
            Add(GlassTouchBlock.ButtonOnOffToggleOff.Identifier, "Button is toggled off");
        }

        public override bool IsToggleButton
        {
            get { return true; }
            set { }
        }

        private void Add(string identifier, string niceName)
        {
            var port = new NiceGlassTouchPortIdentifier(identifier, niceName);
            AvailablePorts.Add(port);
            TryAddToVisiblePortsList(port);
        }
    }
}
