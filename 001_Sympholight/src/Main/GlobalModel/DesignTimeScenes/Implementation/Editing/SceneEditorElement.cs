namespace Sympholight.Main.GlobalModel.DesignTimeScenes.Implementation.Editing
{
    /// <summary>
    /// A scene model together with the view model created for editing it.
    /// </summary>
    internal sealed class SceneEditorElement
    {
        /// <summary>
        /// The scene being edited.
        /// </summary>
        private readonly SceneModel sceneModel;

        /// <summary>
        /// The view model of the scene.
        /// </summary>
        private readonly SceneEditPageViewModel sceneViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneEditorElement"/> class.
        /// </summary>
        /// <param name="sceneViewModel">The view model of the scene.</param>
        /// <param name="sceneModel">The scene being edited.</param>
        public SceneEditorElement(SceneEditPageViewModel sceneViewModel, SceneModel sceneModel)
        {
            this.sceneViewModel = sceneViewModel;
            this.sceneModel = sceneModel;
        }

        /// <summary>
        /// Gets the scene being edited.
        /// </summary>
        public SceneModel SceneModel
        {
            get { return this.sceneModel; }
        }

        /// <summary>
        /// Gets the view model of the scene.
        /// </summary>
        public SceneEditPageViewModel SceneVM
        {
            get { return this.sceneViewModel; }
        }
    }
}
