using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace SympholightCore.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Content class for a toggle button, built on the shared button settings class.
    /// </summary>
    public static class ApToggleButton
    {
        public static readonly ContentClass Class;
        public static readonly ContentObjectType Type;

        public static readonly BoolPropertyDescriptor PropertyToggleOnOff;

        static ApToggleButton()
        {
            // Published property that defaults to off.
            PropertyToggleOnOff = new BoolPropertyDescriptor("ToggleOnOff", "ToggleOnOff",
                ContentObjectPropertyAccess.ReadingLocalWriting, false);

            var properties = new ContentObjectPropertyDescriptor[]
            {
                PropertyToggleOnOff.AddAttributes(
                    new ContentObjectPropertyPublishedAttribute())
            };

            Class = new ContentClass("ApToggleButton", "ApToggleButton", ApControls.ClassGroup, ApButtonSettings.Class,
                properties);
            // The type reuses the class's display name and identifier.
            Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
        }
    }
}
