namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// What a device row of the scene editor shows itself as.
    /// </summary>
    public enum DeviceIndication
    {
        IndividualDevice,
        SequenceItem,
        DaliRgb,
        DaliRgbGel,
        DaliRgbHs,
        DaliTemperature,
        DaliTemperatureExtended
    }
}
