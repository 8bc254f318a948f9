/*
 * Keeps a 3D cube entity in the scene aligned with the effect frame of the assigned layout group,
 * and shows it only under certain scene-tab and rectangle-state settings. Assigning LayoutGroup
 * unsubscribes from the old group and copies the new group's frame position, size and rotation
 * into the transform. It then subscribes to the group's property changes and hands the group to
 * the updater component. Group property changes and rectangle state changes in the settings re-run
 * the transform and visibility logic. CreateEntity must run before a group is assigned, because
 * the setter reads ToolEntity and _updater.
 */
using System.ComponentModel;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Tools;
using Sympholight.Wave3D.Updater;
using WaveEngine.Common.Math;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics3D;

namespace Sympholight.Wave3D.Geometrie {
    public class GroupEffectCube : EffectCube {
        /// <summary>
        /// Created in CreateEntity and added to the same entity; receives each newly assigned
        /// non-null group from the LayoutGroup setter.
        /// </summary>
        private GroupEffectCubeUpdater _updater;
        private bool _disposed;

        /// <summary>
        /// Wird verwendet um die aktuell HighlightGruppe anzuzeigen.
        /// </summary>
        private LayoutGroup _layoutGroup;

        public GroupEffectCube(IWaveCanvasConfiguration configuration, SceneToolManager sceneToolManager,
            Layout layout) : base(A.MF.IQ(85832), configuration, sceneToolManager, layout) {
            _layoutGroup = null;

            // Removed again in Dispose(true); until then every rectangle state change re-runs
            // UpdateIsVisible.
            _configuration.Settings.GroupEffectRectangleStateChanged +=
                OnGroupEffectRectangleStateChanged;
        }

        protected override void Dispose(bool disposing) {
            if (!_disposed) {
                if (disposing) {
                    _disposed = A.OF.IQ(30985) != 0;

                    // Den Eventhandler entfernen
                    if (null != _layoutGroup) {
                        // Only the currently held group carries this handler, because the setter
                        // moves it from the old group to the new one.
                        _layoutGroup.PropertyChanged -= OnLayoutGroupPropertyChanged;
                    }

                    _configuration.Settings.GroupEffectRectangleStateChanged -=
                        OnGroupEffectRectangleStateChanged;

                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Zeigt die Highlighter LayoutGroup
        /// </summary>
        public LayoutGroup LayoutGroup {
            get { return _layoutGroup; }
            set {
                // The && binds first, so the setter returns when the same non-null group is
                // assigned again or when the entity is already disposed. Assigning null while the
                // field is already null still goes on and re-evaluates visibility.
                if ((value != null) && value.Equals(_layoutGroup) || ToolEntity.IsDisposed) {
                    return;
                }

                if (null != _layoutGroup) {
                    _layoutGroup.PropertyChanged -= OnLayoutGroupPropertyChanged;
                }

                _layoutGroup = value;

                // With no group there is nothing to position, so only visibility is refreshed;
                // UpdateTransform would dereference the null group.
                if (null == _layoutGroup) {
                    UpdateIsVisible();
                    return;
                }

                // The transform is computed before UpdateIsVisible, so the entity is already
                // placed when UpdateIsVisible may hand it to the selected tool.
                UpdateTransform();
                CalculateVectors();

                // Den Eventhandler hinzufügen, der die PropertyChangs überwacht
                _layoutGroup.PropertyChanged += OnLayoutGroupPropertyChanged;

                UpdateIsVisible();

                _updater.LayoutGroup = _layoutGroup;
            }
        }

        /// <summary>
        /// Builds the entity from a transform, a box collider, a cube model, the updater and this
        /// component itself. The updater starts with whatever group is set at that moment, which
        /// may be null.
        /// </summary>
        public override Entity CreateEntity() {
            // Der Updater
            _updater = new
                GroupEffectCubeUpdater(_layout, _configuration, _layoutGroup);

            // Entity erzeugen
            ToolEntity = new Entity(A.MF.IQ(85799) + MyScene.GetID()).AddComponent(
                    // Das Transform3D
                    new Transform3D())
                    // Der Collider
                    .AddComponent(new BoxCollider3D())
                    // Das Model
                    .AddComponent(Model.CreateCube(A.OF.iqd(30989)))
                    // Der Updater
                    .AddComponent(_updater)
                    // Das EffectCube mit der eigenen Logik
                    .AddComponent(this)
                ;
            // Starts with a fixed visibility flag; the effective value is set later by
            // UpdateIsVisible.
            ToolEntity.IsVisible = A.OF.IQ(30993) != 0;

            return ToolEntity;
        }

        protected override void UpdateIsVisible() {
            // Under the matching scene tab, with the rectangle not hidden, the cube is visible
            // exactly when a group is assigned; in every other case a fixed flag decides.
            ToolEntity.IsVisible = _configuration.Settings.SceneTab.Equals((SceneTab) A.OF.IQ(30997)) &&
                                   _configuration.Settings.GroupEffectRectangleState !=
                                   GroupEffectRectangleState.Hidden
                ? _layoutGroup != null
                : A.OF.IQ(31001) != 0;

            // On the matching tab the selected tool is pointed at the cube, or at null when the
            // cube is hidden, and editability of the effect frame follows the rectangle state.
            if (_configuration.Settings.SceneTab.Equals((SceneTab) A.OF.IQ(31005))) {
                if (_configuration?.Editors?.SceneToolManager?.SelectedTool != null) {
                    _configuration?.Editors?.SceneToolManager?.SelectedTool.SelectEntity(
                        new
                            EntitySelectionEventArgs(
                                ToolEntity.IsVisible ? ToolEntity : null
                                , Vector3.One
                                , A.OF.iqd(31009)));

                    _configuration.Editors.SceneToolManager.UpdateIsEffectFrameEditable(
                        (int) _configuration.Settings.GroupEffectRectangleState ==
                        A.OF.IQ(31013));
                }
            }
        }

        protected override void UpdateTransform() {
            // Requires a non-null group; both callers only run with one assigned. A dimension
            // count that matches neither branch leaves the transform unchanged.
            if (_layoutGroup.Layout.Dimensions == A.OF.IQ(31017)) {
                // Ausgelesene Werte in Koordinaten umwandeln
                Vector3 position = Vector2DToVector3(
                    new Vector2D(_layoutGroup.EffectFramePosX, _layoutGroup.EffectFramePosY),
                    A.OF.iqd(31021),
                    A.OF.iqd(31025));
                Vector2D size = new Vector2D(_layoutGroup.EffectFrameSizeX, _layoutGroup.EffectFrameSizeY);
                float z = (float) _layoutGroup.EffectFrameRotZ;

                // The 2D branch reads only X and Y of the frame, rotates only around Z and fills
                // the missing axis with fixed values through Vector2DToVector3.
                Transform3D.LocalPosition = position;
                Transform3D.LocalScale = Vector2DToVector3(size, A.OF.iqd(31029), A.OF.iqd(31033));
                Transform3D.LocalRotation = new Vector3(A.OF.iqd(31037), A.OF.iqd(31041), z);

                // The selected tool follows the cube only for two specific scene tools; in this
                // branch it receives the local position.
                if (_configuration.Settings.SceneTool.Equals((SceneTools) A.OF.IQ(31045)) || _configuration.Settings.SceneTool.Equals(
                    (SceneTools) A.OF.IQ(31049))) {
                    _sceneToolManager.SelectedTool.Transform.Position = position;
                }
            } else if (_layoutGroup.Layout.Dimensions == A.OF.IQ(31053)) {
                // Ausgelesene Werte in Koordinaten umwandeln
                Vector3D position =
                    new Vector3D(_layoutGroup.EffectFramePosX, _layoutGroup.EffectFramePosY, _layoutGroup.EffectFramePosZ);
                Vector3D size = new Vector3D(_layoutGroup.EffectFrameSizeX, _layoutGroup.EffectFrameSizeY, _layoutGroup.EffectFrameSizeZ);

                Transform3D.LocalPosition = Vector3DToVector3(position, A.OF.iqd(31057));
                Transform3D.LocalScale = Vector3DToVector3(size, A.OF.iqd(31061));
                // Rotation components are taken in the order RotZ, RotX, RotY, so the frame's Z
                // rotation ends up in the X component of the vector.
                Transform3D.LocalRotation = new Vector3((float) _layoutGroup.EffectFrameRotZ,
                    (float) _layoutGroup.EffectFrameRotX,
                    (float) _layoutGroup.EffectFrameRotY);

                if (_configuration.Settings.SceneTool.Equals((SceneTools) A.OF.IQ(31065)) || _configuration.Settings.SceneTool.Equals(
                    (SceneTools) A.OF.IQ(31069))) {
                    // Unlike the 2D branch, the tool is given the world position of the transform
                    // rather than the local one.
                    _sceneToolManager.SelectedTool.Transform.Position =
                        Transform3D.Position;
                }
            }
        }

        void OnLayoutGroupPropertyChanged(object sender, PropertyChangedEventArgs e) {
            string propertyName = e.PropertyName;

            // Only the nine listed property names trigger a refresh; other changes of the group
            // are ignored. The order matches the setter: transform first, then CalculateVectors.
            if ((propertyName == A.MF.IQ(80978))
                || (propertyName == A.MF.IQ(81009))
                || (propertyName == A.MF.IQ(81040))
                || (propertyName == A.MF.IQ(81071))
                || (propertyName == A.MF.IQ(81102))
                || (propertyName == A.MF.IQ(81133))
                || (propertyName == A.MF.IQ(81164))
                || (propertyName == A.MF.IQ(81197))
                || propertyName == A.MF.IQ(81230)) {
                UpdateTransform();
                CalculateVectors();
            }
        }

        /// <summary>
        /// Raised for rectangle state changes in the settings, whether or not a group is assigned.
        /// </summary>
        void OnGroupEffectRectangleStateChanged(object sender, System.EventArgs e) {
            UpdateIsVisible();
        }
    }
}
