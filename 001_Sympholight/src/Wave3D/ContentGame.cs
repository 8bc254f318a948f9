/*
 * Hosts the engine game that shows one MyScene at a time and keeps the canvas configuration that
 * new scenes are built from. Initialize runs once. It builds the first scene from whatever
 * SetConfiguration stored before it and switches the screen context to that scene. CreateNewScene
 * and ReCreateScene later swap in a fresh scene the same way. Scenes that the screen context
 * manager deactivates are disposed on a background task. Camera, view and drag-and-drop calls go
 * to the current scene and do nothing while there is none.
 */
using System;
using System.Linq;
using Sympholight.Interfaces.Wave3D.Config;
using System.Windows;
using Torverex.Devices.Arrangement;
using WaveEngine.Framework;
using WaveEngine.Framework.Threading;

namespace Sympholight.Wave3D
{
    public class ContentGame : WaveEngine.Framework.Game
    {
        private MyScene _scene;
        private IWaveCanvasConfiguration _configuration;
        /// <summary>
        /// Set at the end of the first Initialize; until then CreateNewScene and ReCreateScene do
        /// nothing and Initialize may still run.
        /// </summary>
        private bool _isCreated = false;

        public ContentGame()
        {}

        public Scene Scene => _scene;

        public bool RenderWires
        {
            // Reads false and ignores writes while no scene exists; CreateScene copies this value
            // into each new scene.
            get => _scene?.RenderWires ?? false;
            set
            {
                if (_scene != null)
                {
                    _scene.RenderWires = value;
                }
            }
        }

        public void SetConfiguration(IWaveCanvasConfiguration configuration)
        {
            if (_scene != null)
            {
                _configuration = configuration;
                _scene.Choose(configuration);
                // An existing scene name is kept; the current layout's name is used only when the
                // scene has none.
                _scene.Name = _scene.Name ?? configuration.Editors.LayoutEditor.CurrentLayout?.Name;
            }
            else
            {
                // Before Initialize the configuration is only stored, and CreateScene applies it
                // to the first scene, which is unconfigured if this was never called.
                _configuration = configuration;
            }
        }

        public override void Initialize(WaveEngine.Common.IApplication application)
        {
            if (!_isCreated)
            {
                base.Initialize(application);

                _scene = CreateScene(_configuration);
                _scene.Name = "Sympholight 3D View";

                // The _isCreated guard means this handler is registered only once, so each scene
                // the manager deactivates is disposed through WaveServicesOnOnDesactivatingScene.
                WaveEngine.Framework.Services.WaveServices.ScreenContextManager.OnDesactivatingScene
                    += WaveServicesOnOnDesactivatingScene;

                var screenContext = new WaveEngine.Framework.Services.ScreenContext(_scene);
                WaveEngine.Framework.Services.WaveServices.ScreenContextManager.To(screenContext, true);
                _isCreated = true;
            }
        }

        public void CreateNewScene()
        {
            if (_isCreated)
            {
                _scene?.MandatoryCleanup();
                _scene = CreateScene(_configuration);
                if(_configuration != null)
                {
                    // Names the scene after the last layout in the model; Enumerable.Last throws
                    // if the Layouts sequence is empty.
                    _scene.Name = _configuration.Models.LayoutModel.Layouts.Last().Name;
                }

                var screenContext = new WaveEngine.Framework.Services.ScreenContext(_scene);
                WaveEngine.Framework.Services.WaveServices.ScreenContextManager.To(screenContext, true);
            }
        }

        private static void WaveServicesOnOnDesactivatingScene(Scene scene)
        {
            WaveBackgroundTask.Run(() => scene.Dispose());
        }

        public void ReCreateScene()
        {
            if (_isCreated && _scene != null)
            {
                // Rebuilds from the configuration held by the current scene, not from
                // _configuration; nothing happens if the scene has none.
                var configuration = _scene.GetConfiguration();

                if (configuration != null)
                {
                    var oldScene = _scene;
                    // CreateScene reads RenderWires while _scene still points to the old scene, so
                    // the wire setting carries over.
                    _scene = CreateScene(configuration);

                    var oldCameraTransform = oldScene.Camera?.Camera3D?.Transform;
                    if (oldCameraTransform != null)
                    {
                        // CameraSetHome gets a look-at point one unit ahead of the old camera,
                        // e.g. position (0,2,5) with forward (0,0,-1) gives (0,2,4).
                        var direction = oldCameraTransform.Position + oldCameraTransform.WorldTransform.Forward;
                        var position = oldCameraTransform.Position;
                        _scene.CameraSetHome(position, direction);
                    }

                    var screenContext = new WaveEngine.Framework.Services.ScreenContext(_scene);
                    WaveEngine.Framework.Services.WaveServices.ScreenContextManager.To(screenContext, true);
                }
            }
        }

        public override void UpdateFrame(TimeSpan gameTime)
        {
            // _scene is dereferenced without a null check, so a scene must exist before frames are
            // updated.
            _scene.Cleanup();
            base.UpdateFrame(gameTime);
        }

        #region Utility

        public void CameraGoHome() => _scene?.CameraGoHome();

        public void CameraSetHome() => _scene?.CameraSetHome();

        public void OptimizeView() => _scene?.OptimizeView();

        public void OptimizeGroupView(Guid layoutGroupId) => _scene?.OptimizeGroupView(layoutGroupId);

        public void OptimizeSingleLayoutElementView(Guid layoutElementId) => _scene?.OptimizeSingleLayoutElementView(layoutElementId);

        #endregion

        #region Visual-Drag-And-Drop

        internal void DragEnter(object sender, DragEventArgs e) => _scene?.DragEnter(sender, e);

        internal void DragOver(object sender, DragEventArgs e) => _scene?.DragOver(sender, e);

        internal void Drop(object sender, DragEventArgs e) => _scene?.Drop(sender, e);

        internal void DragLeave(object sender, DragEventArgs e) => _scene?.DragLeave(sender, e);

        #endregion

        private MyScene CreateScene(IWaveCanvasConfiguration configuration)
        {
            var scene = new MyScene();
            if (configuration != null)
            {
                // With a null configuration the scene comes back unnamed and unconfigured.
                scene.Name = configuration.Editors.LayoutEditor.CurrentLayout?.Name;
                scene.Choose(configuration);
                scene.RenderWires = RenderWires;
            }
            return scene;
        }
    }
}
