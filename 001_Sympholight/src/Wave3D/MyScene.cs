using System;
using Autofac;
using System.Threading;
using System.Windows;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Camera;
using WaveEngine.Common.Math;
using WaveEngine.Framework;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Plain stand-in for the 3D layout scene (the WaveEngine scene of the layout view): the 3D
    /// engine is not part of this tree and the authoring tool is compiled only. It keeps its
    /// configuration and the wire flag; camera, view and drag-and-drop calls do nothing. When
    /// created it gives each element of the current layout an entity with its updater (no mesh),
    /// adds the delete, copy and paste key behavior and starts the scene tools.
    /// </summary>
    public class MyScene : Scene
    {
        private static int lastId;

        private IWaveCanvasConfiguration configuration;

        public string Name { get; set; }

        public bool RenderWires { get; set; }

        public SympholightCamera Camera { get; } = new SympholightCamera();

        /// <summary>
        /// The scene's entities by the ID of the layout item they show; the stand-in creates none.
        /// </summary>
        public System.Collections.Generic.Dictionary<Guid, Entity> EntitiesLookupDictionary { get; } = new System.Collections.Generic.Dictionary<Guid, Entity>();

        /// <summary>
        /// A number unique to this process, for the names of the entities the scene's parts create.
        /// </summary>
        public static int GetID() => Interlocked.Increment(ref lastId);

        public void Choose(IWaveCanvasConfiguration configuration) => this.configuration = configuration;

        public IWaveCanvasConfiguration GetConfiguration() => configuration;

        public void MandatoryCleanup()
        {
        }

        public void Cleanup()
        {
        }

        public void CameraGoHome()
        {
        }

        public void CameraSetHome()
        {
        }

        public void CameraSetHome(Vector3 position, Vector3 direction)
        {
        }

        public void OptimizeView()
        {
        }

        public void OptimizeGroupView(Guid layoutGroupId)
        {
        }

        public void OptimizeSingleLayoutElementView(Guid layoutElementId)
        {
        }

        public void DragEnter(object sender, DragEventArgs e)
        {
        }

        public void DragOver(object sender, DragEventArgs e)
        {
        }

        public void Drop(object sender, DragEventArgs e)
        {
        }

        public void DragLeave(object sender, DragEventArgs e)
        {
        }

        protected override void CreateScene()
        {
            var layout = configuration?.Editors.LayoutEditor.CurrentLayout;
            if (layout == null)
                return;

            // The scene tools of the scene this one replaces let go of its entities and events.
            (configuration.Editors.SceneToolManager as Tools.SceneToolManager)?.Dispose();

            configuration.Core.Scene = this;
            configuration.Core.EntityManager = EntityManager;

            // Layout units are millimetres, the scene's metres.
            foreach (var element in layout.Elements)
            {
                var entity = new Entity("LayoutElement" + GetID())
                    .AddComponent(new WaveEngine.Framework.Graphics.Transform3D { Position = new Vector3((float)element.PosX, (float)element.PosY, (float)element.PosZ) / 1000f })
                    .AddComponent(new Updater.LayoutElementUpdater(layout, configuration.Editors.CommandManager, A.RibbonTabSwitcher.FocusSetup, configuration.Editors.SelectionManager, new[] { element.Id }));
                EntityManager.Add(entity);
                EntitiesLookupDictionary[element.Id] = entity;
            }

            EntityManager.Add(new Entity("CommandBehavior" + GetID()).AddComponent(new CommandBehavior(configuration)));

            // The scene tools: the tool manager sets itself as the editors' scene tool manager and
            // resolves its wire, add-fixture and matrix tools from the layout scope.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(configuration).As<IWaveCanvasConfiguration>();
            builder.RegisterType<Tools.DrawWireTool>();
            builder.RegisterType<Tools.DeleteWireTool>();
            builder.RegisterType<Tools.AddFixtureTool>();
            builder.RegisterType<Tools.MatrixCreateTool>();
            configuration.Core.LayoutScope = builder.Build();

            var selection3DManager = new Tools.Selection3DManager(configuration);
            configuration.Editors.Selection3DManager = selection3DManager;
            new Tools.SceneToolManager(configuration, EntityManager, new Grid(configuration), Camera, selection3DManager, new Tools.ControlGizmo());
        }
    }
}
