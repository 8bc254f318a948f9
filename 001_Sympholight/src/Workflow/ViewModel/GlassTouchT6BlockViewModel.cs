using Torverex.Utils;
using Sympholight.Commands;
using Sympholight.Workflow.View;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// GlassTouch view model for buttons
    /// </summary>
    public sealed class GlassTouchT6BlockViewModel
    {
        private readonly GlassTouchOnOffButton _onOffButton;
        private readonly System.Collections.ObjectModel.ObservableCollection<GlassTouchButton> _buttons;

        /// <summary>
        /// GlassTouch editor view model
        /// </summary>
        /// <param name="block">the block</param>
        /// <param name="designTimeWorkflowModel">current design time workflow model</param>
        /// <param name="undoRedoManager">the undo redo manager</param>
        /// <param name="focus">focus</param>
        public GlassTouchT6BlockViewModel(GlassTouchDesignTimeBlock block, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            // Every button gets the same undo/redo manager and focus delegate, so their edits
            // share one undo history.
            _onOffButton = new GlassTouchOnOffButton(block, designTimeWorkflowModel, undoRedoManager, focus);

            // The field is declared as ObservableCollection but holds the Actipro deferrable
            // subclass, so views bound to Buttons still get change notifications.
            _buttons = new ActiproSoftware.Windows.DeferrableObservableCollection<GlassTouchButton>();

            // The loop value, not the position in Buttons, is passed to each regular button, and
            // the bounds and step come from A.OF.IQ, so the two loops must stay in step.
            for (int i = A.OF.IQ(10274); i <= A.OF.IQ(10282); i += A.OF.IQ(10278))
            {
                Buttons.Add(new GlassTouchRegularButton(block, i, designTimeWorkflowModel, undoRedoManager, focus));
            }

        }


        /// <summary>
        /// On button
        /// </summary>
        public GlassTouchOnOffButton OnOffButton
        {
            get
            {
                return _onOffButton;
            }
        }


        /// <summary>
        /// Regular buttons
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GlassTouchButton> Buttons
        {
            get
            {
                return _buttons;
            }
        }

        /// <summary>
        /// Updates the edt block
        /// </summary>
        public void UpdateBlock()
        {
            // The on/off button is written back before the regular buttons on every call.
            this.OnOffButton.UpdateDesignTime();

            // This walks Buttons by list position; the end is Buttons.Count, so an empty list
            // writes only the on/off button.
            for (int i = A.OF.IQ(10266); i < this.Buttons.Count; i += A.OF.IQ(10270))
            {
                this.Buttons[i].UpdateDesignTime();
            }
        }
    }
}
