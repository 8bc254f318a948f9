using System;
using SympholightCore.Arrangement;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Scenes
{
    /// <summary>
    /// The scene editor edits a copy of a scene in the preview content: applying takes the copy's
    /// values over to the scene, reverting brings the scene's values back to the copy.
    /// </summary>
    public class SceneEditCopyTests
    {
        [Fact]
        public void AppliedValuesReachTheSceneAndRevertedOnesComeBackFromIt()
        {
            var show = new DesignTimeContent("Show");
            var preview = new DesignTimeContent("Preview");
            var layouts = new LayoutModel();
            var layout = layouts.CreateLayout(Guid.NewGuid(), "Stage", 2, 250, 250, false);
            var group = layouts.CreateGroup(layout, "All", Guid.NewGuid(), RgbFaderFuncSpec.Class, true);
            var scene = new SceneModel().CreateScene(group, show.CreateObject(ContentSceneTypes.ColorType));
            var red = new CollectionPropertyValue<ProPhotoColor>(new ProPhotoColor(1f, 0f, 0f));
            var copy = scene.GetCloneForEdit(preview);

            copy.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value = red;
            scene.SaveCloneToOriginal();
            Assert.Equal(red, scene.ContentScene.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value);

            copy.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value = new CollectionPropertyValue<ProPhotoColor>(new ProPhotoColor(0f, 0f, 1f));
            scene.RevertChangesToClone();
            Assert.Equal(red, copy.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value);
        }
    }
}
