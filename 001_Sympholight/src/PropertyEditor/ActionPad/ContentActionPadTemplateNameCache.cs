namespace Sympholight.PropertyEditor.ActionPad
{
    /// <summary>
    /// The names of the value templates the ActionPad property grid asks for. The templates are in
    /// no XAML of this tree, so the grid shows its own editor for such rows.
    /// </summary>
    public static class ContentActionPadTemplateNameCache
    {
        public const string ProportionalValuePropertyTemplateKey = nameof(ProportionalValuePropertyTemplateKey);
    }
}
