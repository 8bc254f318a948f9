using Torverex.Utils;
using Sympholight.Commands;
using Sympholight.Workflow.View;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// GlassTouch view model for buttons with play and pause buttons
    /// </summary>
    public sealed class GlassTouchT6RBlockViewModel
    {
        private readonly GlassTouchOnOffButton _onOffButton;
        private readonly GlassTouchPlayPauseButton _playPauseButton;
        private readonly System.Collections.ObjectModel.ObservableCollection<GlassTouchButton> _buttons;

        /// <summary>
        /// GlassTouch editor view model
        /// </summary>
        /// <param name="block">the block</param>
        /// <param name="designTimeWorkflowModel">current design time workflow model</param>
        /// <param name="undoRedoManager">the undo redo manager</param>
        /// <param name="focus">focus</param>
        public GlassTouchT6RBlockViewModel(GlassTouchDesignTimeBlock block, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            // All buttons share one undo/redo manager and focus delegate, so their edits land in
            // one undo history.
            _onOffButton = new GlassTouchOnOffButton(block, designTimeWorkflowModel, undoRedoManager, focus);
            // Play/pause is a separate member, not one of Buttons, so it must be written back on
            // its own in UpdateBlock.
            _playPauseButton = new GlassTouchPlayPauseButton(block, designTimeWorkflowModel, undoRedoManager, focus);

            // The deferrable Actipro collection still raises ObservableCollection notifications
            // for views bound to Buttons.
            _buttons = new ActiproSoftware.Windows.DeferrableObservableCollection<GlassTouchButton>();

            // Each regular button is built from the loop value, not its list position, with the
            // bounds and step taken from A.OF.IQ, so changing them alters which block buttons are
            // edited.
            for (int i = A.OF.IQ(10294); i <= A.OF.IQ(10302); i += A.OF.IQ(10298))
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
        /// Play Pause button
        /// </summary>
        public GlassTouchPlayPauseButton PlayPauseButton
        {
            get
            {
                return _playPauseButton;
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
            this.OnOffButton.UpdateDesignTime();
            // Without this call, play/pause edits would never reach the design-time block, since
            // the loop below covers only Buttons.
            this.PlayPauseButton.UpdateDesignTime();


            // The loop is bounded by Buttons.Count, so an empty list still writes the on/off and
            // play/pause buttons.
            for (int i = A.OF.IQ(10286); i < this.Buttons.Count; i += A.OF.IQ(10290))
            {
                this.Buttons[i].UpdateDesignTime();
            }
        }
    }
}
