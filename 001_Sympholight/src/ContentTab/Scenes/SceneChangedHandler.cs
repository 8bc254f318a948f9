namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Handles the change of the selected scene model (see <see cref="SceneModelManager.SceneChanged"/>).
    /// </summary>
    internal delegate void SceneChangedHandler(object sender, SceneChangedEventArgs e);
}
