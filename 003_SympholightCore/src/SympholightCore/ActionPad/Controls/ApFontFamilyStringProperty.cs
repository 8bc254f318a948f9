using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls
{
    /// <summary>
    /// The property type of a font family name: a string, so that editors can offer the fonts
    /// installed instead of a free text.
    /// </summary>
    public static class ApFontFamilyStringProperty
    {
        public static readonly ValueTypePropertyType<string> Type = new ValueTypePropertyType<string>("ApFontFamilyString");
    }
}
