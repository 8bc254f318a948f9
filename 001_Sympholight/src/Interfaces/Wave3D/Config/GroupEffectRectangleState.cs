namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Hidden is zero, so a default state hides the rectangle.
    /// </summary>
    public enum GroupEffectRectangleState
    {
        Hidden,
        Visible,
        Editable,
        // the states the scene tool manager names besides Editable; nothing in this tree sets IsResizeTool
        IsResizeTool,
        SequenceTools,
        IsMoveTool
    }
}
