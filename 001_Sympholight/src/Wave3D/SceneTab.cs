/*
 * The scene's three tabs: setup, content and output.
 */
namespace Sympholight.Wave3D
{
    public enum SceneTab
    {
        Setup,
        Content,
        Output
    }
}
