namespace A
{
    /// <summary>
    /// One text shown as a row of the device property grid (the name of a group a selected
    /// fixture belongs to).
    /// </summary>
    internal sealed class VO
    {
        public string Value { get; set; }
    }
}
