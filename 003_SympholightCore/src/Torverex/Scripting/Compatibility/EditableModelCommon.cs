namespace Torverex.Scripting.Compatibility
{
    /// <summary>
    /// What all editable models share.
    /// </summary>
    public static class EditableModelCommon
    {
        /// <summary>
        /// Gets or sets the time of the latest change of any editable model, in microseconds.
        /// </summary>
        public static long LastChange { get; set; }
    }
}
