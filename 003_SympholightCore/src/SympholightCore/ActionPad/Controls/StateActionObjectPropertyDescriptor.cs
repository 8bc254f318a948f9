/*
 * Declares a property descriptor whose value is a StateActionObject, tagged with
 * StateActionObjectProperty.Type. Both constructors only reorder their arguments for
 * ValueTypePropertyDescriptor<StateActionObject>.
 */
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls
{
    #region Using Directives

    

    #endregion

    /// <summary>
    /// Represents the descriptor for the state action object property.
    /// </summary>
    public sealed class StateActionObjectPropertyDescriptor : ValueTypePropertyDescriptor<StateActionObject>
    {
        #region Constructors
        /// <summary>
        /// Takes a distinct identifier and display name. initialValue defaults to null, so a
        /// descriptor built without one starts with no StateActionObject.
        /// </summary>
        public StateActionObjectPropertyDescriptor(string identifier, string displayName,
            ContentObjectPropertyAccess access, StateActionObject initialValue = null,
            string description = null, string category = null)
            : base(identifier, displayName, 
            StateActionObjectProperty.Type, 
            initialValue, access, description, category)
        {
        }


        /// <summary>
        /// Takes a single name covering both identifier and display name, with the same optional
        /// initial value, description and category.
        /// </summary>
        public StateActionObjectPropertyDescriptor(string name, ContentObjectPropertyAccess access,
            StateActionObject initialValue = null, string description = null, string category = null)
            : base(name, StateActionObjectProperty.Type, initialValue, access, description, category)
        {
        }
        #endregion
    }
}
