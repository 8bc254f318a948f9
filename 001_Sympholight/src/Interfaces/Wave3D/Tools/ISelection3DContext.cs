using System;
using Sympholight.Wave3D.Tools;

namespace Sympholight.Interfaces.Wave3D.Tools
{
    /// <summary>
    /// This interface is used by the <see cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DManager"/>
    /// to find which mouse and Entity events should be forwarded.
    /// As the <see cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DContext"/> is single, only one context type is active.
    /// </summary>
    /// <seealso cref="Sympholight.Wave3D.Tools.Selection3DManager"/>
    public interface ISelection3DContext : IDisposable
    {
        /// <summary>
        /// Flag is used to prevent dragging without previous selection.
        /// <see langword="true"/> - The drag is allowed without previous selection<br/>
        /// <see langword="false"/> - You must select a fixture before drag and drop action start.
        /// </summary>
        bool ForceDrag
        {
            // Get-only, so the value is set by the implementation and cannot be switched through
            // this interface. With false, a fixture has to be selected before a drag can start.
            // The drag callbacks come in order: OnDragStart once, OnDraging while the mouse moves,
            // then one of OnDragFinish or OnDragCancel; cancel replaces the finish and only
            // happens while a drag is active.
            get;
        }

        /// <summary>
        /// Enable selection by clicking on a fixtures.
        /// </summary>
        bool SelectionAllowed
        {
            // The On methods match the EntitySelectionEventHandler and AreaSelectionEventHandler
            // signatures, so each can be subscribed straight to the manager event of the same
            // name, e.g. Selected += context.OnSelected. Only one context is active at a time; if
            // handlers were subscribed that way, they must be removed from the old context when
            // the manager's Context changes, or both contexts keep receiving events. Area
            // selection runs OnAreaSelectionStart, any number of OnAreaSelectionChanged calls,
            // then OnAreaSelectionFinish on mouse up or OnAreaSelectionCancel on escape.
            get;
        }

        /// <summary>
        /// Called when the <see cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DManager"/> selects a fixture hierarchy, usually fired by: <br/><br/>
        /// Simple Mouse selection event <see cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/> or<br/>
        /// By area selection event <see cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// <see cref="Selection3DManager.Selected"/>,
        /// <see cref="Sympholight.Wave3D.Tools.Selection3DManager.AreaSelectionFinish"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnSelected(object sender, EntitySelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse hovers over an <see cref="Sympholight.Wave3D.LED"/> .
        /// <see cref="Selection3DManager.MouseEnter"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnMouseEnter(object sender, EntitySelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse leaves a led.
        /// <see cref="Selection3DManager.MouseLeave"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnMouseLeave(object sender, EntitySelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse is down and one fixture is selected.
        /// Mouse planar position is used and not the 3D mouse position.
        /// All the needed parameters are injected into the <see cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>.
        /// To catch the action use event: <see cref="Sympholight.Wave3D.Tools.Selection3DManager.DragStart"/>.
        ///  <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnDragStart(object sender, EntitySelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse is down and the drag and drop action has started.
        /// To catch the action use event: <see cref="Sympholight.Wave3D.Tools.Selection3DManager.Draging"/>.
        /// "Drag and drop" mode is finished with the mouse left up.
        ///  <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnDraging(object sender, EntitySelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse up is received and when the dragging action is finished.
        /// To catch the action use event: <see cref="Sympholight.Wave3D.Tools.Selection3DManager.DragFinish"/>.
        ///  <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnDragFinish(object sender, EntitySelectionEventArgs args);


        /// <summary>
        /// This method is called when the mouse up is received and when the dragging action is canceled.
        /// To catch the action use event: <see cref="Sympholight.Wave3D.Tools.Selection3DManager.DragCancel"/>.
        /// 'Drag' action can be canceled on escape key press, but only during the drag and drop action is active.
        /// The cancel action will interrupt the proper drag-finish.
        ///  <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection event parameters.</param>
        void OnDragCancel(object sender, EntitySelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse is down with no fixture being touched and the the area selection starts.
        /// The selection is started when the shift key is pressed. It is recommended to start the NormalizedRenderRectangle
        /// at the position where the mouse is pressed.
        ///  <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventArgs"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection area parameters.</param>
        void OnAreaSelectionStart(object sender, AreaSelectionEventArgs args);

        /// <summary>
        /// This method is called when the mouse is down with no fixture being touched and the the area selection is active.
        /// The selection is started when the key action/shift key is pressed. This method should be used to update
        /// the ScreenRenderRectangle of the area rendering, so the user is informed which fixture are selected at the time.
        ///  <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection area parameters.</param>
        void OnAreaSelectionChanged(object sender, AreaSelectionEventArgs args);

        /// <summary>
        /// This method is called when the left mouse button is UP and the the area selection has finished.
        /// The selection is started when the shift key is pressed. This method should be used to show the the final
        /// selection to the user and to disable the area selection visuals.
        ///  <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection area parameters.</param>
        void OnAreaSelectionFinish(object sender, AreaSelectionEventArgs args);

        /// <summary>
        /// This method is called when the the area selection state is canceled - the user pressed the escape key
        /// This usually send when the area selection is being executed.
        /// The selection is started when the shift key is pressed. This method should be used to clear all the selections.
        ///  <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// </summary>
        /// <param name="sender">Focused entity.</param>
        /// <param name="args">Selection area parameters.</param>
        void OnAreaSelectionCancel(object sender, AreaSelectionEventArgs args);
    }
}
