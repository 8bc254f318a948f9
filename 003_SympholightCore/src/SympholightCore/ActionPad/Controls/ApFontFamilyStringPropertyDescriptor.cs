/*
 * Declares a string-valued property descriptor tagged with ApFontFamilyStringProperty.Type. Both
 * constructors forward their arguments to ValueTypePropertyDescriptor<string>.
 */
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls
{
    #region Using Directives

    

    #endregion

    /// <summary>
    /// Represents the descriptor for the string property.
    /// </summary>
    public sealed class ApFontFamilyStringPropertyDescriptor : ValueTypePropertyDescriptor<string>
    {
        #region Constructors
        /// <summary>
        /// Takes a separate identifier and display name. The base receives the type before the
        /// initial value, unlike this parameter list, where access precedes initialValue.
        /// </summary>
        public ApFontFamilyStringPropertyDescriptor(string identifier, string displayName,
            ContentObjectPropertyAccess access, string initialValue = null,
            string description = null, string category = null)
            : base(identifier, displayName, 
            ApFontFamilyStringProperty.Type,
            initialValue, access, description, category)
        {
        }


        /// <summary>
        /// Takes one name in place of an identifier and a display name; the base decides how that
        /// name is used.
        /// </summary>
        public ApFontFamilyStringPropertyDescriptor(string name, ContentObjectPropertyAccess access,
            string initialValue = null, string description = null, string category = null)
            : base(name, ApFontFamilyStringProperty.Type, initialValue, access, description, category)
        {
        }
        #endregion
    }
}
