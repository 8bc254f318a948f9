using System;
using System.Collections.Generic;
using Sympholight.Wave3D.Tools;
using WaveEngine.Framework;

namespace Sympholight.Interfaces.Wave3D.Tools
{
    /// <summary>
    /// This interface is exporting public events and properties for the
    /// active <see cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DContext"/>.
    /// </summary>
    /// <seealso cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DContext"/>
    public interface ISelection3DManager : IDisposable
    {
        #region Event declarations.

        /// <summary>
        /// This event is called when a new fixture is selected.
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler Selected;

        /// <summary>
        /// This event is called when the mouse hovers over an <see cref="Sympholight.Wave3D.LED"/> .
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler MouseEnter;

        /// <summary>
        /// This event is called when the mouse leaves a <see cref="Sympholight.Wave3D.LED"/> .
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler MouseLeave;

        /// <summary>
        /// This event is called when the mouse is down and one fixture is selected.
        /// Mouse planar position is used and not the 3D mouse position.
        /// All the needed parameters are injected into the <see cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>.
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler DragStart;

        /// <summary>
        /// This event is called when the mouse is down and the drag and drop action has started.
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler Draging;

        /// <summary>
        /// This event is called when the mouse up is received and when the dragging action is finished.
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler DragFinish;

        /// <summary>
        /// This event is called when the mouse up is received and when the dragging action is canceled.
        /// 'Drag' action can be canceled on escape key press, but only during the drag and drop action is active.
        /// The cancel action will interrupt the proper drag-finish.
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>
        /// </summary>
        event EntitySelectionEventHandler DragCancel;

        /// <summary>
        /// This event is called when the mouse is down with no fixture being touched and the the area selection starts.
        /// The selection is started when the shift key is pressed. It is recommended to start the NormalizedRenderRectangle
        /// at the position where the mouse is pressed.
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventArgs"/>
        /// </summary>
        event AreaSelectionEventHandler AreaSelectionStart;

        /// <summary>
        /// This event is called when the mouse is down with no fixture being touched and the the area selection
        /// is active.
        /// The selection is started when the key action/shift key is pressed. This method should be used to update
        /// the ScreenRenderRectangle of the area rendering, so the user is informed which fixture are selected at the time.
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventArgs"/>
        /// </summary>
        event AreaSelectionEventHandler AreaSelectionChanged;

        /// <summary>
        /// This method is called when the left mouse button is UP and the the area selection has finished.
        /// The selection is started when the shift key is pressed. This method should be used to show the the final
        /// selection to the user and to disable the area selection visuals.
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>,
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventArgs"/>
        /// </summary>
        event AreaSelectionEventHandler AreaSelectionFinish;

        /// <summary>
        /// This method is called when the the area selection state is canceled - the user pressed the escape key
        /// This usually send when the area selection is being executed.
        /// The selection is started when the shift key is pressed. This method should be used to clear all the selections.
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventHandler"/>
        /// <seealso cref="Sympholight.Wave3D.Tools.AreaSelectionEventArgs"/>
        /// </summary>
        event AreaSelectionEventHandler AreaSelectionCancel;
        #endregion

        #region Public properties.

        /// <summary>
        /// Gets a value indicating whether dragging is allowed without previous selection.
        /// </summary>
        bool ForceDrag { get; }

        /// <summary>
        /// Gets a value indicating whether selection by clicking on a fixture is enabled.
        /// </summary>
        bool SelectionAllowed { get; }

        /// <summary>
        /// Settable from outside, and no event in this interface reports a change, so code that
        /// caches the gizmo must read it again. The caller-settable state is Context,
        /// LastEntitySelectionEventArgs and ControlGizmo; SelectedEntities, SelectedCount,
        /// FixtureSelectionEntity and State can only be read. FixtureSelectionEntity is null when
        /// no entity is targeted, so check it before use. Drag events arrive as DragStart, Draging
        /// while moving, then DragFinish or DragCancel; area events as AreaSelectionStart,
        /// AreaSelectionChanged, then AreaSelectionFinish or AreaSelectionCancel. Each event has a
        /// matching On method on ISelection3DContext, and ForceDrag and SelectionAllowed carry the
        /// same meaning as the context members of those names.
        /// </summary>
        ControlGizmo ControlGizmo { get; set; }

        /// <summary>
        /// Gets active <see cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DContext"/>.
        /// The <see cref="Sympholight.Wave3D.Tools.Selection3DManager"/> does not depend on any concrete
        /// <see cref="Sympholight.Interfaces.Wave3D.Tools.ISelection3DContext"/>, so only one context is used at the time.
        /// To change the context use the method: <see cref="Sympholight.Wave3D.Tools.Selection3DManager.AddContext"/>
        /// </summary>
        /// <seealso cref="Sympholight.Wave3D.Tools.Selection3DManager.AddContext"/>
        ISelection3DContext Context { get; set; }

        /// <summary>
        /// Gets/Sets active <see cref="Sympholight.Wave3D.Tools.EntitySelectionEventArgs"/>.
        /// </summary>
        EntitySelectionEventArgs LastEntitySelectionEventArgs { get; set; }

        /// <summary>
        /// Gets <see cref="Entity"/> that is intended to be selected.
        /// Method returns <see langword="null"/> or <see cref="Entity"/>.
        /// </summary>
        Entity FixtureSelectionEntity { get; }

        /// <summary>
        /// Gets default GameActionList action list. Providing this the LED can be highlighted when the mouse is
        /// over the <see cref="Sympholight.Wave3D.LED"/>.
        /// </summary>
        Entity[] SelectedEntities { get; }

        /// <summary>
        /// Gets the current count of the entities
        /// </summary>
        int SelectedCount { get; }

        /// <summary>
        /// Gets mouse pressed state.
        /// </summary>
        PickingBehaviorState State { get; }
        #endregion

        #region Methods.

        /// <summary>
        /// Register tool into manager.
        /// </summary>
        /// <param name="toolAxis">Container of a Fixture.</param>
        void AddToolAxis(Entity toolAxis);

        /// <summary>
        /// Counterpart of AddToolAxis; pass the same Entity instance that was registered.
        /// </summary>
        void RemoveToolAxis(Entity toolAxis);

        /// <summary>
        /// Register list of fixtures into manager.
        /// </summary>
        /// <param name="toolAxes">List of containers of the fixtures.</param>
        void AddToolAxes(IEnumerable<Entity> toolAxes);

        /// <summary>
        /// Counterpart of AddToolAxes. The argument is an IEnumerable, so a lazy query runs only
        /// when the implementation enumerates it.
        /// </summary>
        void RemoveToolAxes(IEnumerable<Entity> toolAxes);
        #endregion
    }
}
