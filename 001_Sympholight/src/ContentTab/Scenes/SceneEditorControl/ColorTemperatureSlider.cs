using System.Windows.Controls;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// The colour temperature slider of a tunable-white channel in the scene editor; a plain control
    /// (the authoring tool is compiled only). The view ignores mouse-ups that come from it.
    /// </summary>
    public class ColorTemperatureSlider : UserControl
    {
    }
}
