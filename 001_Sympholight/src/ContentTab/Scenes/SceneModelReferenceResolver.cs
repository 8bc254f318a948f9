using System;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Result of hydrating a scene model: the scene model whose device and category models have
    /// been built, ready for the scene editor.
    /// </summary>
    internal sealed class SceneModelReferenceResolver
    {
        public SceneModelReferenceResolver(SceneModelBase sceneModel)
        {
            SceneModel = sceneModel ?? throw new ArgumentNullException(nameof(sceneModel));
        }

        /// <summary>
        /// The hydrated scene model.
        /// </summary>
        public SceneModelBase SceneModel { get; }
    }
}
