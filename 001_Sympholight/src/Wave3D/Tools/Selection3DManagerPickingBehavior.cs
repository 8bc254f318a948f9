/*
 * Turns per-frame mouse input into picking events for a 3D scene: hover enter and leave,
 * selection, drag start, progress, finish and cancel, and a rubber-band area that either raises
 * area-selection events or moves the camera to zoom onto the dragged rectangle. Each frame
 * Update(TimeSpan) samples the mouse and the layout's Click input, runs one step of a state
 * machine keyed on State, then keeps the sample as previousMouseState. Idle, Hover, Selection and
 * StartDrag return to Idle after their step, while Drag, AreaSelection and AreaSelectionCanceled
 * persist across frames until the click ends. Ray hits are held in hoverArgs and selectionArgs,
 * and selectedEntities mirrors the selection manager's 3D selection through a subscription that
 * Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Devices.Arrangement;
using Sympholight.Wave3D.Camera;
using Sympholight.Wave3D.Controls;
using Sympholight.Wave3D.Debug;
using Sympholight.Wave3D.Materials;
using Sympholight.Wave3D.Utilities;
using Sympholight.Wave3D.Wave3dUi;
using WaveEngine.Framework;
using WaveEngine.Common.Attributes;
using WaveEngine.Common.Graphics;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics3D;
using WaveEngine.Framework.Services;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Common.Input.Gestures;
using WaveEngine.Framework.Managers;
using WaveEngine.Common.Input;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// Adds Picking Behavior to the Entity where the behavior is attached.
    /// </summary>
    public partial class Selection3DManagerPickingBehavior : Behavior, IDisposable
    {
        #region Properties
        /// <summary>
        /// Source of Control3DSelection; every change to that collection rebuilds selectedEntities.
        /// </summary>
        private readonly ISelectionManager selectionManager;
        /// <summary>
        /// Rays recorded by UpdateRayHover; they are redrawn every frame while
        /// RenderManager.DebugLines is on and replaced only by the next UpdateRayHover.
        /// </summary>
        private readonly List<DebugLineDescriptor> debugLines = new List<DebugLineDescriptor>();
        private readonly Sympholight.Interfaces.Wave3D.Config.IWaveCanvasConfiguration canvasConfiguration;
        /// <summary>
        /// Entities ray-tested first when hovering; while the hovered entity is one of these, Hover
        /// tests only that entity through HoverToolAxisRay.
        /// </summary>
        private readonly List<Entity> toolAxes;
        /// <summary>
        /// Scene entities matching the current 3D selection; on the patch tab they are ray-tested
        /// when no tool axis is hit.
        /// </summary>
        private readonly List<Entity> selectedEntities;
        private readonly Sympholight.Interfaces.Wave3D.Tools.ISelection3DManager selection3DManager;

        /// <summary>
        /// Replaced on SceneChanged so selection ids are looked up in the current scene.
        /// </summary>
        private MyScene scene;
        /// <summary>
        /// Sample taken at the start of the current frame; previousMouseState is the sample from
        /// the last processed frame and drives the movement checks.
        /// </summary>
        private MouseState currentMouseState;
        private MouseState previousMouseState;
        /// <summary>
        /// Last visible hit stored by UpdateRayHover; it is what Draging and DragCancel receive,
        /// and Update() drops it once its entity is disposed.
        /// </summary>
        private EntitySelectionEventArgs selectionArgs;
        /// <summary>
        /// Current hover hit, null when nothing is hovered; a hit on a tool axis makes Hover switch
        /// to the cheaper single-entity test.
        /// </summary>
        private EntitySelectionEventArgs hoverArgs;
        public SelectionType Selection = SelectionType.Multi;
        /// <summary>
        /// When set and holding the mouse, Idle returns at once, so no click or hover is processed
        /// while the gizmo is in use.
        /// </summary>
        public ControlGizmo ControlGizmo;
        
        /// <summary>
        /// Result of ControlSetting.ValidateInput for the layout's Click input this frame; the
        /// handlers treat null as the click having ended, which finishes drags and area selections.
        /// </summary>
        private float? clickTime;

        #region Area selection
        /// <summary>
        /// When false, Update(TimeSpan) returns before sampling, so no state changes or events
        /// happen and previousMouseState keeps its last value.
        /// </summary>
        public bool IsEnabled = true;
        /// <summary>
        /// Created on first use by MultiSelectionInitialization, shown while an area is dragged and
        /// hidden when it ends or is canceled.
        /// </summary>
        private Entity areaSelectionPlane;
        /// <summary>
        /// Screen sample where the area began; AreaSelectionEnd uses it as one corner of the zoom
        /// rectangle.
        /// </summary>
        private MouseState areaStartMouseState;
        /// <summary>
        /// Start corner in CameraGui3D world space; together with areaEnd it sets the plane's
        /// position and size.
        /// </summary>
        private Vector3 areaStart;
        /// <summary>
        /// Mouse at the previous AreaSelection step, so AreaSelectionChanged fires only when the
        /// cursor has moved.
        /// </summary>
        private MouseState areaLastMouseState;
        private Vector3 areaEnd;
        /// <summary>
        /// Guards Dispose(bool) so the unsubscription runs at most once.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// When true, no area events are raised and releasing the area moves the camera instead;
        /// AreaSelectionReset sets it back to false.
        /// </summary>
        private bool zoomToArea;
        #endregion Area selection
        #endregion Properties

        #region Event Handler
        #region Entity selection
        /// <summary>
        /// Backing delegates for the public events below; every invocation is null-conditional, so
        /// with no subscribers nothing is raised.
        /// </summary>
        private EntitySelectionEventHandler selectedHandler;
        private EntitySelectionEventHandler mouseEnterHandler;
        private EntitySelectionEventHandler mouseLeaveHandler;
        private EntitySelectionEventHandler dragStartHandler;
        private EntitySelectionEventHandler draggingHandler;
        private EntitySelectionEventHandler dragFinishHandler;
        private EntitySelectionEventHandler dragCancelHandler;
        #endregion Entity selection

        #region Area selection
        /// <summary>
        /// Backing delegates for the area events; each call builds AreaSelectionEventArgs from a
        /// mouse sample.
        /// </summary>
        private AreaSelectionEventHandler areaSelectionStartHandler;
        private AreaSelectionEventHandler areaSelectionChangedHandler;
        private AreaSelectionEventHandler areaSelectionFinishHandler;
        private AreaSelectionEventHandler areaSelectionCancelHandler;
        #endregion
        #endregion Event Handler

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Selection3DManagerPickingBehavior" /> class.
        /// </summary>
        public Selection3DManagerPickingBehavior(Sympholight.Interfaces.Wave3D.Config.IWaveCanvasConfiguration configuration)
            : base("Selection3DManagerPickingBehavior:" + MyScene.GetID())
        {
            // Starting in Idle means the first frames only watch for a click or a 5-pixel move.
            State = PickingBehaviorState.Idle;

            toolAxes = new List<Entity>();
            selectedEntities = new List<Entity>();

            selectionManager = configuration.Editors.SelectionManager;

            scene = configuration.Core.Scene;
            canvasConfiguration = configuration;
            selection3DManager = canvasConfiguration.Editors.Selection3DManager;

            // selectedEntities stays empty until the first change of Control3DSelection, since the
            // constructor does not copy the existing items.
            selectionManager.Control3DSelection.CollectionChanged += Control3DSelection_CollectionChanged;
            canvasConfiguration.Core.SceneChanged += OnSceneChanged;
        }
        /// <inheritdoc />
        public void Dispose() => Dispose(true);

        /// <summary>
        /// Called on dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are no-ops once disposedValue is set.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaching both handlers stops the configuration's events from calling into
                    // this behavior after disposal.
                    selectionManager.Control3DSelection.CollectionChanged -= Control3DSelection_CollectionChanged;
                    canvasConfiguration.Core.SceneChanged -= OnSceneChanged;
                }

                disposedValue = true;
            }
        }
        #endregion Constructor

        #region properties
        /// <summary>
        /// Current step of the state machine; the setter is private, so only this class changes it.
        /// </summary>
        public PickingBehaviorState State { get; private set; }
        #endregion properties

        #region Events
        /// <summary>
        /// Raised by UpdateRayHover during the Selection step, with the hit on success or with a
        /// null entity, zero point and zero distance on a miss.
        /// </summary>
        public event EntitySelectionEventHandler Selected
        {
            add => selectedHandler += value;
            remove => selectedHandler -= value;
        }

        /// <summary>
        /// Raised by HoverRayScene on every hover pass that hits a visible entity, not only when
        /// the hit first appears.
        /// </summary>
        public event EntitySelectionEventHandler MouseEnter
        {
            add { mouseEnterHandler += value; }
            remove { mouseEnterHandler -= value; }
        }
        /// <summary>
        /// Raised with empty args when a previous hover hit is lost, when the hovered tool axis is
        /// disposed, or when its ray test misses.
        /// </summary>
        public event EntitySelectionEventHandler MouseLeave
        {
            add { mouseLeaveHandler += value; }
            remove { mouseLeaveHandler -= value; }
        }

        /// <summary>
        /// Raised once by StartDrag with whatever the scene ray test returns at that moment.
        /// </summary>
        public event EntitySelectionEventHandler DragStart
        {
            add { dragStartHandler += value; }
            remove { dragStartHandler -= value; }
        }

        /// <summary>
        /// Raised by Drag on each frame the cursor moves while the click lasts, always with
        /// selectionArgs rather than a new hit.
        /// </summary>
        public event EntitySelectionEventHandler Draging
        {
            add { draggingHandler += value; }
            remove { draggingHandler -= value; }
        }

        /// <summary>
        /// Raised on release with a fresh ray test at the release point.
        /// </summary>
        public event EntitySelectionEventHandler DragFinish
        {
            add { dragFinishHandler += value; }
            remove { dragFinishHandler -= value; }
        }

        /// <summary>
        /// Raised when the right button or Escape is pressed mid-drag, with selectionArgs.
        /// </summary>
        public event EntitySelectionEventHandler DragCancel
        {
            add { dragCancelHandler += value; }
            remove { dragCancelHandler -= value; }
        }

        /// <summary>
        /// Raised by MultiSelectionInitialization unless zoomToArea is set.
        /// </summary>
        public event AreaSelectionEventHandler AreaSelectionStart
        {
            add { areaSelectionStartHandler += value; }
            remove { areaSelectionStartHandler -= value; }
        }

        /// <summary>
        /// Raised by AreaSelection when the cursor moves, unless zoomToArea is set.
        /// </summary>
        public event AreaSelectionEventHandler AreaSelectionChanged
        {
            add { areaSelectionChangedHandler += value; }
            remove { areaSelectionChangedHandler -= value; }
        }

        /// <summary>
        /// Raised by AreaSelectionEnd on release when not zooming.
        /// </summary>
        public event AreaSelectionEventHandler AreaSelectionFinish
        {
            add { areaSelectionFinishHandler += value; }
            remove { areaSelectionFinishHandler -= value; }
        }

        /// <summary>
        /// Raised by AreaSelectionReset when it hides a visible plane and zoomToArea is not set.
        /// </summary>
        public event AreaSelectionEventHandler AreaSelectionCancel
        {
            add { areaSelectionCancelHandler += value; }
            remove { areaSelectionCancelHandler -= value; }
        }
        #endregion

        /// <summary>
        /// Adds a new toolAxis.
        /// </summary>
        /// <param name="toolAxis">A toolAxis.</param>
        public void AddToolAxis(Entity toolAxis) => toolAxes.Add(toolAxis);

        /// <summary>
        /// Removes a toolAxis.
        /// </summary>
        /// <param name="toolAxis">A toolAxis.</param>
        public void RemoveToolAxis(Entity toolAxis) => toolAxes.Remove(toolAxis);

        /// <summary>
        /// AddRange keeps duplicates, and RemoveToolAxes removes only the first occurrence of each
        /// given entity.
        /// </summary>
        public void AddToolAxes(IEnumerable<Entity> toolAxes) => this.toolAxes.AddRange(toolAxes);

        public void RemoveToolAxes(IEnumerable<Entity> toolAxes)
        {
            foreach (var item in toolAxes) {
                this.toolAxes.Remove(item);
            }
        }
        protected override void Update(TimeSpan gameTime)
        {
            // A missing mouse or a disabled behavior skips the whole frame, including the debug
            // line drawing.
            if (!WaveServices.Input.MouseState.IsConnected || !IsEnabled) return;

            currentMouseState = WaveServices.Input.MouseState;
            // Sampled before the state step so every handler in this frame sees the same click
            // result.
            clickTime = ControlSetting.ValidateInput(ControlLayoutLibrary.SelectedLayout.Click, DateTime.Now);

            Update();

            // Stored after the step so handlers compare the new sample against the previous
            // frame's; Idle's nested Update() call also sees the old value.
            previousMouseState = currentMouseState;

            // Lines stay drawn between selections because the list is only cleared inside
            // UpdateRayHover.
            if (RenderManager.DebugLines) {
                foreach (var item in debugLines) {
                    RenderManager.LineBatch3D.DrawLine(item.Start, item.Stop, item.Color);
                }
            }
        }
        private void OnSceneChanged(object sender, EventArgs e)
        {
            // Without this refresh, selection ids would keep resolving against the old scene's
            // lookup.
            scene = canvasConfiguration.Core.Scene;
        }

        private void Control3DSelection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds the list in Control3DSelection order; items whose Item2.Id is not in the
            // current scene's EntitiesLookupDictionary are skipped, so a change with no matching
            // ids leaves the list empty.
            ClearSelectedEntities();
            var entities = new List<Entity>();
            for (var i = 0; i < selectionManager.Control3DSelection.Count; ++i)
            {
                var item = selectionManager.Control3DSelection[i].Item2;
                if (scene.EntitiesLookupDictionary.TryGetValue(item.Id, out var entity))
                {
                    entities.Add(entity);
                }
            }
            AddSelectedEntities(entities);
        }

        private void Update()
        {
            // Dropping a disposed hit here keeps the drag handlers from receiving it.
            if (selectionArgs?.Entity != null && selectionArgs.Entity.IsDisposed) selectionArgs = null;

            switch (State)
            {
                case PickingBehaviorState.Idle:
                    Idle();
                    break;
                case PickingBehaviorState.Hover:
                    Hover();
                    break;
                case PickingBehaviorState.Drag:
                    Drag();
                    break;
                case PickingBehaviorState.DragStart:
                    StartDrag();
                    break;
                case PickingBehaviorState.MouseFirstDown:
                    MouseFirstDown();
                    break;
                case PickingBehaviorState.Selection:
                    Select();
                    break;
                case PickingBehaviorState.MultiSelectionStart:
                    MultiSelectionInitialization();
                    break;
                case PickingBehaviorState.AreaSelection:
                    AreaSelection();
                    break;
                case PickingBehaviorState.AreaSelectionEnd:
                    AreaSelectionEnd();
                    break;
                case PickingBehaviorState.AreaSelectionCanceled:
                    AreaSelectionReset();
                    break;
                // These two states have no per-frame work here, so the machine stays in them until
                // State is changed elsewhere.
                case PickingBehaviorState.MultiSelection:
                case PickingBehaviorState.MultiSelectionStop:
                default:
                    return;
            }
        }

        private void UpdateRayHover()
        {
            // Debug lines are cleared only when debug drawing is on, so they reflect just the
            // latest selection ray.
            if (RenderManager.DebugLines) debugLines.Clear();

            var ray = RayUtility.PrepareRay(SympholightCamera.CameraScene, currentMouseState);
            // Unlike the hover tests, selection checks the whole entity graph of the owner's
            // scene.
            var e = RayUtility.CheckRayCollision(Owner.Scene.EntityManager.EntityGraph, SympholightCamera.CameraScene, currentMouseState, ray);
            var cursorEntity = e?.Entity;

            // Disposed or hidden hits count as misses, and on a miss selectionArgs keeps its
            // previous value.
            if (cursorEntity != null && !cursorEntity.IsDisposed && cursorEntity.IsVisible)
            {
                selectionArgs = e;
                if (RenderManager.DebugLines)
                {
                    debugLines.Add(new DebugLineDescriptor
                    {
                        Start = ray.Position,
                        Stop = ray.Position + ray.Direction * e.Distance,
                        Color = Color.MediumSpringGreen,
                    });
                }
                selectedHandler?.Invoke(this, e);
            }
            else
            {
                if (RenderManager.DebugLines)
                {
                    // On a miss the debug line runs out to the camera's far plane.
                    debugLines.Add(new DebugLineDescriptor
                    {
                        Start = ray.Position,
                        Stop = ray.Position + ray.Direction * Camera.SympholightCamera.FarPlane,
                        Color = Color.PaleVioletRed
                    });
                }
                selectedHandler?.Invoke(this, new EntitySelectionEventArgs(null, Vector3.Zero, 0f));
            }
        }

        private EntitySelectionEventArgs SendRay(IEnumerable<Entity> entities)
        {
            // Only the given entities are tested, which lets hover try tool axes before anything
            // else.
            return RayUtility.SendRay(entities, SympholightCamera.CameraScene, currentMouseState);
        }


        private void InicializingRaySelectionPlane()
        {
            // The rotation of -90 degrees about X turns the plane mesh so that its local X and Z
            // axes carry the screen-space width and height set in AreaSelection.
            areaSelectionPlane = new Entity("AreaSelectionPlane:" + MyScene.GetID())
                .AddComponent(new Transform3D { Rotation = new Vector3(-90f, 0, 0) });

            areaSelectionPlane.AddComponent(new MaterialComponent
            {
                Material = new ColorMaterial(new Color(0x87, 0xCE, 0xEB, 80), ExtendedLayers.SelectionPlane)
            })
            .AddComponent(new PlaneMesh())
            .AddComponent(new MeshRenderer());
            // Hidden until an area drag starts; EntityManager adds it to the owner's scene.
            areaSelectionPlane.IsVisible = false;

            EntityManager.Add(areaSelectionPlane);
        }

        private void Idle()
        {
            if (ControlGizmo != null && ControlGizmo.HasMouse)
            {
                // don't do anything while the gizmo has the mouse.
                return;
            }

            // Any click leaves Idle for MouseFirstDown, which takes precedence over hover
            // movement.
            if (clickTime != null)
            {
                State = PickingBehaviorState.MouseFirstDown;
            }
            else
            {
                // A move of 5 pixels or more on either axis without a click switches straight to
                // Hover. Update() runs again in the same frame so the new state takes
                // effect without a one-frame delay.
                if(Math.Abs(currentMouseState.X - previousMouseState.X) >= 5 || Math.Abs(currentMouseState.Y - previousMouseState.Y) >= 5)
                {
                    State = PickingBehaviorState.Hover;
                    Update();
                }
            }
        }

        private void Hover()
        {
            if (hoverArgs?.Entity == null || !toolAxes.Contains(hoverArgs.Entity))
            {
                HoverRayScene();
            }
            else
            {
                HoverToolAxisRay();
            }

            // Hover always returns to Idle, so hover tests repeat only when Idle sees another
            // 5-pixel move.
            State = PickingBehaviorState.Idle;
        }

        private void StartDrag()
        {
            // Reads the mouse directly and tests the configuration's current scene rather than the
            // owner's scene.
            var mouseState = WaveServices.Input.MouseState;
            var ray = RayUtility.PrepareRay(SympholightCamera.CameraScene, mouseState);
            var e = RayUtility.CheckRayCollision(canvasConfiguration.Core.Scene.EntityManager.EntityGraph, SympholightCamera.CameraScene, mouseState, ray);

            dragStartHandler?.Invoke(this, e);

            State = PickingBehaviorState.Idle;
        }

        private void Drag()
        {
            // Release is checked before cancel, so letting go in the same frame as pressing Escape
            // finishes the drag.
            if (clickTime == null)
            {
                // MouseUp
                var mouseState = WaveServices.Input.MouseState;
                var ray = RayUtility.PrepareRay(SympholightCamera.CameraScene, mouseState);
                var e = RayUtility.CheckRayCollision(canvasConfiguration.Core.Scene.EntityManager.EntityGraph, SympholightCamera.CameraScene, mouseState, ray);

                // State is reset before raising DragFinish, so handlers already see Idle.
                State = PickingBehaviorState.Idle;

                dragFinishHandler?.Invoke(this, e);
                return;
            }

            // While the click lasts and neither cancel input is pressed, State stays Drag and this
            // runs every frame.
            if (currentMouseState.RightButton == ButtonState.Pressed
                || WaveServices.Input.KeyboardState.Escape == ButtonState.Pressed)
            {
                State = PickingBehaviorState.Idle;

                dragCancelHandler?.Invoke(this, selectionArgs);
                return;
            }

            // Do not fire events if mouse did not move.
            if (currentMouseState.X.Equals(previousMouseState.X) && currentMouseState.Y.Equals(previousMouseState.Y)) return;

            draggingHandler?.Invoke(this, selectionArgs);
        }

        private void Select()
        {
            if (selection3DManager.SelectionAllowed)
            {
                UpdateRayHover();
            }

            State = PickingBehaviorState.Idle;
        }

        private void MultiSelectionInitialization()
        {
            // The start corner comes from the previous frame's sample, not the current one.
            areaStartMouseState = previousMouseState;
            areaStart = new Vector3(previousMouseState.X, previousMouseState.Y, 0);

            // CameraGui3D unprojects the screen point at depth 0 into world space for the plane.
            SympholightCamera.CameraGui3D.Unproject(ref areaStart, out areaStart);

            if (areaSelectionPlane == null)
            {
                InicializingRaySelectionPlane();
            }

            // This check only throws if InicializingRaySelectionPlane left the field null.
            if (areaSelectionPlane == null)
            {
                throw new InvalidOperationException("AreaSelectionPlane is null");
            }

            // Zero scale keeps the plane invisible until the first AreaSelection step sizes it.
            areaSelectionPlane.FindComponent<Transform3D>().Scale = Vector3.Zero;
            areaSelectionPlane.IsVisible = true;

            State = PickingBehaviorState.AreaSelection;

            if(!zoomToArea)
                areaSelectionStartHandler?.Invoke(this, new AreaSelectionEventArgs(areaStartMouseState));
        }

        private void AreaSelection()
        {
            if (!zoomToArea && (!currentMouseState.X.Equals(areaLastMouseState.X) || !currentMouseState.Y.Equals(areaLastMouseState.Y)))
            {
                areaSelectionChangedHandler?.Invoke(this, new AreaSelectionEventArgs(currentMouseState));
            }

            areaLastMouseState = currentMouseState;

            // The end corner is unprojected the same way as areaStart so both corners share one
            // space.
            areaEnd = new Vector3(currentMouseState.X, currentMouseState.Y, 0);

            SympholightCamera.CameraGui3D.Unproject(ref areaEnd, out areaEnd);

            // Example: start (10, 40) and end (30, 10) give scale (20, -30), position (20, 25) and
            // plane scale (20, 1, 30); the absolute values let the drag go in any direction.
            var scale = areaEnd - areaStart;
            var position = (areaStart + areaEnd) / 2;
            var newScale = new Vector3(Math.Abs(scale.X), 1, Math.Abs(scale.Y));

            areaSelectionPlane.FindComponent<Transform3D>().Position = position;
            areaSelectionPlane.FindComponent<Transform3D>().Scale = newScale;

            // Release ends the area; while the click lasts, the layout's Cancel input aborts it,
            // otherwise the state stays AreaSelection.
            if (clickTime == null)
            {
                State = PickingBehaviorState.AreaSelectionEnd;
            }
            else if (ControlSetting.ValidateInput(ControlLayoutLibrary.SelectedLayout.Cancel, DateTime.Now) != null)
            {
                State = PickingBehaviorState.AreaSelectionCanceled;
            }
        }
        
        private void AreaSelectionEnd()
        {
            // Zoom moves the camera so the dragged rectangle's center lands where the screen
            // center was and the rectangle fills the viewport along its dominant axis.
            if (zoomToArea)
            {
                var transform = SympholightCamera.CameraScene.Transform;
                var world = transform.WorldTransform;

                // Every intersection below is taken with the origin and the camera's up and left
                // axes.
                var pquad = Vector3.Zero;
                var n = world.Up;
                var left = world.Left;

                var v1 = new Vector2(areaStartMouseState.X, areaStartMouseState.Y);
                var v2 = new Vector2(currentMouseState.X, currentMouseState.Y);
                var dragDistance = v2 - v1;

                // Example: v1 (100, 100) and v2 (300, 200) give a drag of (200, 100) and a center
                // at (200, 150).
                var newPosition = v1 + dragDistance / 2;

                var cornerFrom1 = new Vector3(newPosition.X, newPosition.Y, 0);
                var cornerTo1 = new Vector3(newPosition.X, newPosition.Y, 1);

                // Unprojecting the center at depths 0 and 1 yields two points whose difference is
                // the view ray through that pixel.
                Camera.SympholightCamera.CameraScene.Unproject(ref cornerFrom1, out cornerFrom1);
                Camera.SympholightCamera.CameraScene.Unproject(ref cornerTo1, out cornerTo1);

                var forward1 = cornerTo1 - cornerFrom1;
                var posProject1 = MathEx.GetIntersectionOfVectorAndPlane(cornerFrom1, forward1, pquad, n, left);

                // adjForward is the offset from the point hit by the camera's own forward ray back
                // to the camera; adding it to posProject1 places the camera at the same offset
                // from the rectangle center.
                var posProject2 = MathEx.GetIntersectionOfVectorAndPlane(transform.Position, world.Forward, pquad, n, left);
                var adjForward = transform.Position - posProject2;
                posProject1 += adjForward;

                var resolution = new Vector2(WaveServices.GraphicsDevice.RenderState.Viewport.Width, WaveServices.GraphicsDevice.RenderState.Viewport.Height);
                var deltaMatrix = v2 - v1;
                deltaMatrix.X = Math.Abs(deltaMatrix.X);
                deltaMatrix.Y = Math.Abs(deltaMatrix.Y);

                // Compares the drag's share of width and height: with a 1000 by 500 viewport and a
                // 400 by 100 drag, 0.4 > 0.2, so widths are measured; otherwise heights.
                var sameRatio = deltaMatrix.X / resolution.X > deltaMatrix.Y / resolution.Y;

                var v3 = new Vector3(0, 0, 0);
                var v5 = new Vector3(0, 0, 1); // depth 1
                // v3 and v4 are the viewport's top-left and its right or bottom edge point, so
                // length is the full viewport width or height on the plane.
                var v4 = new Vector3(sameRatio ? WaveServices.GraphicsDevice.RenderState.Viewport.Width : 0, sameRatio ? 0 : WaveServices.GraphicsDevice.RenderState.Viewport.Height, 0);
                var v6 = new Vector3(v4.X, v4.Y, 1);

                Camera.SympholightCamera.CameraScene.Unproject(ref v3, out v3);
                Camera.SympholightCamera.CameraScene.Unproject(ref v5, out v5);
                Camera.SympholightCamera.CameraScene.Unproject(ref v4, out v4);
                Camera.SympholightCamera.CameraScene.Unproject(ref v6, out v6);

                var direction_1 = v5 - v3;
                var direction_2 = v6 - v4;

                var intersectPoint1 = MathEx.GetIntersectionOfVectorAndPlane(v3, direction_1, pquad, n, left);
                var intersectPoint2 = MathEx.GetIntersectionOfVectorAndPlane(v4, direction_2, pquad, n, left);

                var length = (intersectPoint2 - intersectPoint1).Length();
                var ns1 = new Vector3(v1, 0);
                var ns2 = new Vector3(v1, 1);
                // ns1 and ns4 span the dragged rectangle along the same axis, so nsLength is its
                // width or height on the plane.
                var ns4 = new Vector3(sameRatio ? v2.X : v1.X, sameRatio ? v1.Y : v2.Y, 0);
                var ns3 = new Vector3(ns4.X, ns4.Y, 1);

                Camera.SympholightCamera.CameraScene.Unproject(ref ns1, out ns1);
                Camera.SympholightCamera.CameraScene.Unproject(ref ns2, out ns2);
                Camera.SympholightCamera.CameraScene.Unproject(ref ns4, out ns4);
                Camera.SympholightCamera.CameraScene.Unproject(ref ns3, out ns3);

                var nsDirection_1 = ns2 - ns1;
                var nsDirection_2 = ns3 - ns4;

                var nsIntersectPoint1 = MathEx.GetIntersectionOfVectorAndPlane(ns1, nsDirection_1, pquad, n, left);
                var nsIntersectPoint2 = MathEx.GetIntersectionOfVectorAndPlane(ns4, nsDirection_2, pquad, n, left);

                var nsLength = (nsIntersectPoint2 - nsIntersectPoint1).Length();

                var baseLength = 1;
                // nsZoom is the rectangle's fraction of the view: a rectangle a quarter of the
                // viewport wide gives 0.25.
                var nsZoom = baseLength / length * nsLength;

                var v1Length = adjForward.Length();
                var factor = (baseLength - nsZoom);

                // factor is 1 - nsZoom, so with 0.25 the camera moves 75% of its distance to the
                // plane along its forward axis.
                posProject1 += factor * v1Length * world.Forward;

                // A target one unit along the current forward keeps the camera's orientation
                // unchanged.
                var target = posProject1 + Camera.SympholightCamera.CameraScene.Transform.WorldTransform.Forward;

                SympholightCamera.Instance.SetLocation(posProject1, target);
            }
            else
            {
                areaSelectionFinishHandler?.Invoke(this, new AreaSelectionEventArgs(currentMouseState));
            }

            // The plane is hidden whether the area was used for zoom or selection.
            areaSelectionPlane.IsVisible = false;

            State = PickingBehaviorState.Idle;
        }

        private void AreaSelectionReset()
        {
            // The visibility check makes the cancel event fire once, even though this state runs
            // every frame until release.
            if (areaSelectionPlane.IsVisible)
            {
                areaSelectionPlane.IsVisible = false;
                if (!zoomToArea)
                    areaSelectionCancelHandler?.Invoke(this, new AreaSelectionEventArgs(currentMouseState));
            }

            // State stays AreaSelectionCanceled while the click lasts, so the same drag cannot
            // start new actions.
            if (clickTime == null)
            {
                State = PickingBehaviorState.Idle;
            }

            // Reset on every pass of this state, so a canceled zoom does not carry over.
            zoomToArea = false;
        }
        
        private void HoverRayScene()
        {
            // The previous hit is kept to decide whether MouseLeave must fire on a miss.
            var collisionArgs = hoverArgs;
            // Tool axes are tried first; the tab checks below may replace this result.
            hoverArgs = this.SendRay(toolAxes);

            if (canvasConfiguration.Settings.SceneTab.Equals(SceneTab.PatchTab))
            {
                // On the patch tab a live, visible effect cube is tested together with the tool
                // axes, replacing the axis-only result.
                if (!(canvasConfiguration.Editors.SceneToolManager.EffectCubeEntity.IsDisposed) && canvasConfiguration.Editors.SceneToolManager.EffectCubeEntity.IsVisible)
                {
                    var tmp = new List<Entity>(toolAxes);
                    tmp.Add(canvasConfiguration.Editors.SceneToolManager.EffectCubeEntity);
                    hoverArgs = this.SendRay(tmp);
                }
                else if (hoverArgs?.Entity == null || hoverArgs.Entity.IsDisposed || !hoverArgs.Entity.IsVisible)
                {
                    // Without a usable effect cube, the selected entities are tested only when no
                    // visible tool axis was hit.
                    hoverArgs = this.SendRay(selectedEntities);
                }
            }
            else if (canvasConfiguration.Settings.SceneTab.Equals(SceneTab.PixelTab))
            {
                if (!(canvasConfiguration.Editors.SceneToolManager.EffectCubeEntity.IsDisposed) && canvasConfiguration.Editors.SceneToolManager.EffectCubeEntity.IsVisible)
                {
                    // On the pixel tab the effect cube alone is tested, and only when no visible
                    // tool axis was hit.
                    if (hoverArgs?.Entity == null || hoverArgs.Entity.IsDisposed || !hoverArgs.Entity.IsVisible)
                    {
                        hoverArgs = this.SendRay(new Entity[] { canvasConfiguration.Editors.SceneToolManager.EffectCubeEntity });
                    }
                }
            }

            if ((hoverArgs?.Entity != null) && hoverArgs.Entity.IsVisible)
            {
                mouseEnterHandler?.Invoke(this, hoverArgs);
            }
            else
            {
                // MouseLeave fires only when there was a previous hit, so repeated misses raise
                // nothing.
                if (collisionArgs != null)
                {
                    hoverArgs = null;
                    mouseLeaveHandler?.Invoke(this, new EntitySelectionEventArgs(null, Vector3.Zero, 0f));
                }
            }
        }

        private void HoverToolAxisRay()
        {
            float? distance = null;
            // hoverArgs is non-null here because Hover only calls this when its entity is a tool
            // axis.
            Entity entity = hoverArgs.Entity;

            if (entity.IsDisposed)
            {
                hoverArgs = null;
                mouseLeaveHandler?.Invoke(this, new EntitySelectionEventArgs(null, Vector3.Zero, 0f));
            }
            else
            {
                var rayTemp = RayUtility.PrepareRay(SympholightCamera.CameraScene, currentMouseState);

                // A BoxCollider3D takes precedence over a Widget; an entity with neither never
                // intersects and so counts as a miss.
                var boxCollider3D = entity.FindComponent<BoxCollider3D>();
                if (boxCollider3D != null)
                {
                    distance = boxCollider3D.Intersects(ref rayTemp);
                }
                else
                {
                    var widget = entity.FindComponent<Widget>();
                    if (widget != null)
                    {
                        distance = widget.Intersects(ref rayTemp);
                    }
                }

                // A miss clears hoverArgs only when MouseLeave has a subscriber, so the next Hover
                // goes back to the full scene test.
                if (distance == null && mouseLeaveHandler != null)
                {
                    hoverArgs = null;
                    mouseLeaveHandler(this, new EntitySelectionEventArgs(null, Vector3.Zero, 0f));
                }
            }
        }

        private void AddSelectedEntities(IEnumerable<Entity> entities)
        {
            selectedEntities.AddRange(entities);
        }

        private void ClearSelectedEntities()
        {
            selectedEntities.Clear();
        }
    }
}
