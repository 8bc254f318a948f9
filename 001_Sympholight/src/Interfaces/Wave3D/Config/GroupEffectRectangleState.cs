namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Hidden is zero, so a default state hides the rectangle.
    /// </summary>
    public enum GroupEffectRectangleState
    {
        Hidden,
        Visible,
        Editable
    }
}
