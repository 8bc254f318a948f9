namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// How the show tree's align commands line up the effect frames of the selected groups.
    /// </summary>
    public enum LayoutAlignTypes
    {
        LeftAlign,
        RightAlign,
        TopAlign,
        BottomAlign,
        HorizontalCenterAlign,
        VerticalCenterAlign
    }
}
