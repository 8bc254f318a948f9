using WaveEngine.Components.GameActions;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// States of the <see cref="Sympholight.Wave3D.Tools.Selection3DManager"/>. 
    /// </summary>
    public enum PickingBehaviorState
    {
        /// <summary>
        /// The state of the PickingBehavior when no actions are being executed, and fixtures are not under the mouse cursor.
        /// <seealso cref="PickingBehavior.StateChanged"/>
        /// </summary>
        Idle,

        /// <summary>
        /// The mouse has entered a fixture.
        /// The state of the PickingBehavior when mouse cursor is hovering above a fixture, and mouse is static.
        /// <seealso cref="PickingBehavior.StateChanged"/>
        /// </summary>
        Hover,

        /// <summary>
        /// The state of the PickingBehavior when mouse MouseLeft is down, and moving to start the drag and drop.
        /// <see cref="PickingBehavior.StateChanged"/>
        /// </summary>
        DragStart,

        /// <summary>
        /// The state of the PickingBehavior when drag and drop is being executed.
        /// The state of the PickingBehavior when the mouse has already started a drag-drop fixture action.
        /// <see cref="PickingBehavior.StateChanged"/>
        /// </summary>
        Drag,

        /// <summary>
        /// First mouse down.
        /// The left mouse button has been pressed with the mouse focus in a fixture.
        /// </summary>
        MouseFirstDown,

        /// <summary>
        /// Mouse down and no drag and drop, create a fixture selection.
        /// The state of the PickingBehavior when the mouse has already started a selection.
        /// <see cref="PickingBehavior.StateChanged"/>
        /// </summary>
        Selection,

        /// <summary>
        /// Do a MultiSelect selection.
        /// The state of the PickingBehavior when the mouse has started a selection and shift key is down.
        /// MouseUp finish = <see cref="Sympholight.Wave3D.Tools.PickingBehaviorState.MultiSelectionStop"/>
        /// </summary>
        MultiSelectionStart,

        /// <summary>
        /// Do a MultiSelect selection.
        /// MouseUp finish = <see cref="Sympholight.Wave3D.Tools.PickingBehaviorState.MultiSelectionStop"/>
        /// </summary>
        MultiSelection,

        /// <summary>
        /// The state of the PickingBehavior when mouse MouseLeft is up and and echo-selection event is fired and shift key was down.
        /// </summary>
        MultiSelectionStop,

        /// <summary>
        /// In this state is the selection manger when the mouse starts an area selection.
        /// </summary>
        AreaSelection,

        /// <summary>
        /// This state is active when the mouse is down and the shift key is not presses during area selection.
        /// </summary>
        AreaSelectionEnd,

        /// <summary>
        /// This state is active when the mouse is down and the shift key is not presses during area selection.
        /// </summary>
        AreaSelectionCanceled
    }
}
