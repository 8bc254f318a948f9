namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that adds a fixture of the device library's picked type.
    /// </summary>
    public class AddFixtureTool : SceneTool
    {
    }
}
