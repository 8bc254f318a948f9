/*
 * Lets the matrix-create scene tool plug a Selection3DMatrixCreateContext into the shared
 * Selection3DManager, and holds the device size and offset that context works with. The
 * constructor subscribes to tool, offset and device-type events, builds and registers an entity
 * carrying this component, seeds Type, DeviceSize and Offset from the current device type, and
 * installs the context if MatrixCreate is already the active tool. After that, tool changes swap
 * the context in or out through ChangeTool, and offset or device-type changes recompute Offset.
 * Dispose removes the same subscriptions and disposes the context.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.ShowDeviceTree;
using Sympholight.ShowDeviceTree.DmxLibrary;
using WaveEngine.Common.Attributes;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Physics3D;
using WaveEngine.Framework.Services;

namespace Sympholight.Wave3D.Tools
{
    public class MatrixCreateTool : Component, ITool, IDisposable
    {
        private readonly Selection3DMatrixCreateContext context;
        private readonly IWaveCanvasConfiguration configuration;
        private readonly DeviceLibraryTree deviceLibraryTree;

        private bool isAttached;
        private bool disposed;
        private readonly Entity selectedEntity;
        private readonly Transform3D selectedTransform3D;
        private EntitySelectionEventArgs entitySelectionEventArgs;
        private readonly Entity entity;
        private ISystemDeviceType type;
        private Vector2 deviceSize;
        private Vector2 offset;

        public MatrixCreateTool(IWaveCanvasConfiguration configuration)
        {
            this.selectedEntity = null;
            this.configuration = configuration;
            this.configuration.Settings.SceneToolChanged += ChangeTool;
            this.configuration.Settings.MatrixOffsetBorderChanged += OnOffsetChanged;
            this.configuration.Settings.MatrixOffsetXChanged += OnOffsetChanged;
            this.configuration.Settings.MatrixOffsetYChanged += OnOffsetChanged;
            this.context = new Selection3DMatrixCreateContext(this.configuration, this);
            deviceLibraryTree = this.configuration.Settings.DeviceLibraryTree;
            deviceLibraryTree.CurrentSystemDeviceTypeChanged += OnCurrentSystemDeviceTypeChanged;
            // Must be created before the entity below, because AddComponent(Transform) reads this
            // field.
            this.selectedTransform3D = new Transform3D();

            // The entity holds the Transform3D above and this component itself; the Entity
            // property returns this field, so the next line registers this same entity.
            entity = new Entity("CameraMatrix" + MyScene.GetID()).AddComponent(Transform).AddComponent(this);

            this.configuration.Core.EntityManager.Add(Entity);

            // Runs the handler once so Type, DeviceSize and Offset are filled from the current
            // device type before any change event fires.
            OnCurrentSystemDeviceTypeChanged(this, EventArgs.Empty);

            if (configuration.Settings.SceneTool.Equals(SceneTools.MatrixCreate))
            {
                configuration.Editors.Selection3DManager.Context = context;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.configuration.Settings.SceneToolChanged -= ChangeTool;
                    this.configuration.Settings.MatrixOffsetBorderChanged -= OnOffsetChanged;
                    this.configuration.Settings.MatrixOffsetXChanged -= OnOffsetChanged;
                    this.configuration.Settings.MatrixOffsetYChanged -= OnOffsetChanged;
                    this.deviceLibraryTree.CurrentSystemDeviceTypeChanged -= OnCurrentSystemDeviceTypeChanged;
                    context.Dispose();
                }

                this.disposed = true;
            }
        }

        public ISelection3DContext Context => context;

        public bool FixedToolSize => true;

        public Entity SelectedEntity => selectedEntity;

        public Transform3D Transform => selectedTransform3D;

        public EntitySelectionEventArgs EntitySelectionEventArgs
        {
            get => entitySelectionEventArgs;
            internal set => entitySelectionEventArgs = value;
        }

        public Entity Entity => entity;

        public ISystemDeviceType Type
        {
            get => type;
            internal set => type = value;
        }

        public Vector2 DeviceSize
        {
            get => deviceSize;
            internal set => deviceSize = value;
        }

        public Vector2 Offset
        {
            get => offset;
            internal set => offset = value;
        }

        /// <summary>
        /// Only stores the pick and raises no event, so consumers must read
        /// EntitySelectionEventArgs themselves.
        /// </summary>
        public void SelectEntity(EntitySelectionEventArgs newArgs)
        {
            this.EntitySelectionEventArgs = newArgs;
        }

        public void HighlightEntity(EntitySelectionEventArgs args)
        {
            // nothing to do is for Highlight Tool.
        }
        
        private void ChangeTool(object sender, EventArgs e)
        {
            bool isEnabled = configuration.Settings.SceneTool.Equals(SceneTools.MatrixCreate);

            // Does nothing when this tool is neither active nor attached, so switches between
            // other tools leave the manager untouched.
            if (isEnabled || isAttached)
            {
                // Installs the context when this tool becomes active. On deactivation it clears
                // the manager only if the manager still holds this context, so a context that
                // another tool already set is kept. Example: leaving MatrixCreate while our
                // context is installed sets it to null and isAttached to false.
                if (configuration.Editors.Selection3DManager.Context == context || isEnabled)
                {
                    configuration.Editors.Selection3DManager.Context = isEnabled ? context : null;
                }
                
                isAttached = configuration.Editors.Selection3DManager.Context == context;
            }
        }
        
        private void OnOffsetChanged(object sender, EventArgs e)
        {
            SetAbsolutOffset();
        }
        
        /// <summary>
        /// Divides the settings offsets by 1000 and, when the border setting is off, subtracts the
        /// device size, then clamps each axis at zero. Example: offsets 500 and 200 with DeviceSize
        /// (0.3, 0.4) give (0.5, 0.2) - (0.3, 0.4) = (0.2, -0.2), clamped to (0.2, 0).
        /// </summary>
        private void SetAbsolutOffset()
        {
            Vector2 newOffset = new Vector2();
            newOffset.X = configuration.Settings.MatrixOffsetX / 1000f;
            newOffset.Y = configuration.Settings.MatrixOffsetY / 1000f;
            
            bool outside = !configuration.Settings.MatrixOffsetBorder;
            
            if (outside)
            {
                newOffset -= DeviceSize;
            }

            if (newOffset.X < 0)
            {
                newOffset.X = 0f;
            }

            if (newOffset.Y < 0)
            {
                newOffset.Y = 0f;
            }

            Offset = newOffset;
        }

        private void OnCurrentSystemDeviceTypeChanged(object sender, EventArgs e)
        {
            Type = this.deviceLibraryTree.CurrentSystemDeviceType;

            // With no device type or no layout descriptor, Type is still updated but DeviceSize
            // and Offset keep their previous values.
            if (Type?.LayoutDescriptor != null)
            {
                // Casting to float before dividing keeps the fraction, so a DeviceSizeX of 250
                // gives 0.25.
                DeviceSize = new Vector2((float) Type.LayoutDescriptor.DeviceSizeX / 1000, (float) Type.LayoutDescriptor.DeviceSizeY / 1000);
                SetAbsolutOffset();
            }
        }
    }
}
