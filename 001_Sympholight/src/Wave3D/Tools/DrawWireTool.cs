namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that draws a wire between two fixtures.
    /// </summary>
    public class DrawWireTool : SceneTool
    {
    }
}
