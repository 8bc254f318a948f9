namespace Torverex.Devices.Arrangement.EditLayout
{
    /// <summary>
    /// How selected layout elements are aligned or distributed: to a side of their bounding box,
    /// or to its centre (vertical centre: on one X; horizontal centre: on one Y).
    /// </summary>
    public enum AlignmentType
    {
        Left,
        Right,
        Top,
        Bottom,
        HorizontalCenter,
        VerticalCenter
    }
}
