using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.Arrangement;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Scene model of a scene: its group, device functions and name are the scene's; the touched
    /// devices start as a copy of the scene's, so edits reach the scene only when applied.
    /// </summary>
    internal sealed class SummarySceneModel : SceneModelBase
    {
        public SummarySceneModel(SceneModel model, Scene scene, SceneModelManager editor, DesignTimeContent previewContent)
            : base(model)
        {
            Scene = scene;
            Group = scene.TargetGroup;
            Editor = editor;
            PreviewContent = previewContent;
            base.Name = scene.Name;
            DeviceFunctions = scene.DeviceFunctions;
            TouchedDevices = new HashSet<IDeviceFunction>(scene.TouchedDevices);
        }

        /// <summary>
        /// A new name is written to the scene and reported as a rename by the user.
        /// </summary>
        public override string Name
        {
            get => base.Name;
            set
            {
                if (value != base.Name)
                {
                    base.Name = value;
                    if (Scene != null && Scene.Name != value)
                    {
                        Scene.Name = value;
                        OnNameChangedByUser();
                    }
                }
            }
        }
    }
}
