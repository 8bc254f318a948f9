namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that deletes a wire.
    /// </summary>
    public class DeleteWireTool : SceneTool
    {
    }
}
