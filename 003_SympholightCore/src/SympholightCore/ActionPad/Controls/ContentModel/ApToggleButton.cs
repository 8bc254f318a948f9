/*
 * Defines the toggle button content class with two published properties, a bool on/off state and a
 * three-state ApToggleState whose default is NoState, both with ReadingLocalWriting access. The
 * class is built with ApControls.ClassGroup and ApButtonSettings.Class, and its object type takes
 * its display name and identifier from the class.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public static class ApToggleButton
    {
        public static readonly ContentClass Class;
        public static readonly ContentObjectType Type;

        public static readonly BoolPropertyDescriptor PropertyToggleOnOff;

        /// <summary>
        /// The on/off state with a third value for "not set yet" (ApToggleState).
        /// </summary>
        public static readonly EnumPropertyDescriptor<ApToggleState> PropertyToggleOnOffV2 = new EnumPropertyDescriptor<ApToggleState>("ToggleOnOffV2", "ToggleOnOffV2",
            ContentObjectPropertyAccess.ReadingLocalWriting, new EnumPropertyType<ApToggleState>("ApToggleState"), ApToggleState.NoState, "Whether the toggle button is on, off or not set yet.");

        /// <summary>
        /// Field initializers run before this body, so PropertyToggleOnOffV2 already exists when
        /// the property array is built. Class must be built before Type, which reads
        /// Class.DisplayName and Class.Identifier.
        /// </summary>
        static ApToggleButton()
        {
            PropertyToggleOnOff = new BoolPropertyDescriptor("ToggleOnOff", "ToggleOnOff",
                ContentObjectPropertyAccess.ReadingLocalWriting, false, "Whether the toggle button is on.");

            var properties = new ContentObjectPropertyDescriptor[]
            {
                PropertyToggleOnOff.AddAttributes(
                    new ContentObjectPropertyPublishedAttribute()),
                PropertyToggleOnOffV2.AddAttributes(
                    new ContentObjectPropertyPublishedAttribute())
            };

            Class = new ContentClass("ApToggleButton", "ApToggleButton", ApControls.ClassGroup, ApButtonSettings.Class,
                properties);
            Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
        }
    }
}
