using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls
{
    /// <summary>
    /// The property type of a button's state (StateActionObject), kept in its text form.
    /// </summary>
    public static class StateActionObjectProperty
    {
        public static readonly ValueTypePropertyType<StateActionObject> Type =
            new ValueTypePropertyType<StateActionObject>("StateActionObject", StateActionObject.Format, StateActionObject.TryParse);
    }
}
