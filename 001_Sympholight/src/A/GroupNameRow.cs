namespace A
{
    /// <summary>
    /// One text shown as a row of the device property grid (the name of a group a selected
    /// fixture belongs to).
    /// </summary>
    internal sealed class GroupNameRow
    {
        public string Value { get; set; }
    }
}
