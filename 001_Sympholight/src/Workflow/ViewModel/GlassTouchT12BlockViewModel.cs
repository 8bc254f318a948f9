/*
 * Builds the view models for a T12 block: one on/off button and four regular buttons. All of them
 * share the same block, workflow model, undo/redo manager and focus delegate. UpdateBlock writes
 * each button's pending state back to the block, first the on/off button and then the regular
 * buttons in collection order.
 */
using System.Collections.ObjectModel;
using ActiproSoftware.Windows;
using Sympholight.Commands;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// A ViewModel specialized for the GlassTouch T12 design time block view, and all its Button Blocks / Configuration Panes.
    /// </summary>
    public sealed class GlassTouchT12BlockViewModel
    {
        private readonly GlassTouchOnOffButton _onOffButton;
        public GlassTouchT12BlockViewModel(GlassTouchDesignTimeBlock block, IDesignTimeWorkflowModel designTimeWorkflowModel, CommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            _onOffButton = new GlassTouchOnOffButton(block, designTimeWorkflowModel, undoRedoManager, focus);
            _buttons = new DeferrableObservableCollection<GlassTouchButton>();
            // The loop bounds match the 1 to 4 range that GlassTouchRegularButton accepts, so
            // Buttons[0] holds button 1.
            for (int i = 1; i <= 4; i++)
            {
                Buttons.Add(new GlassTouchRegularButton(block, i, designTimeWorkflowModel, undoRedoManager, focus));
            }
        }

        public GlassTouchOnOffButton OnOffButton
        {
            get
            {
                return _onOffButton;
            }
        }

        private readonly ObservableCollection<GlassTouchButton> _buttons;
        public ObservableCollection<GlassTouchButton> Buttons
        {
            get
            {
                return _buttons;
            }
        }

        public void UpdateBlock()
        {
            OnOffButton.UpdateDesignTime();
            // The loop updates whatever Buttons holds at call time, because it reads Count from
            // the live collection.
            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].UpdateDesignTime();
            }
        }
    }
}
