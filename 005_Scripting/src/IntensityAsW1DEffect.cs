/*
 * Wraps one RuntimeContentObject as a typed effect that feeds a single 1D child effect's intensity
 * into the white channel. The constructor resolves three property handles once by name. The
 * members then read or write each handle's Value directly. The child is held as a raw
 * RuntimeContentObject and can be replaced through the Effect setter.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    ///<summary>Maps the intensity of a child 1D effect to the white channel of the output.</summary>
    public class IntensityAsW1DEffect : IIntensityAsW1DEffect, IIntensityAsWEffect, IRGBW1DRenderEffect, IRGBW1DEffect, IRenderEffect, IEffect, IRuntimeContentObject
    {
        ///<summary>
        ///RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        ///<summary>
        ///Wrapping property for 'Identifier'. type=System.String
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        ///<summary>
        ///Wrapping property for 'DisplayName'. type=System.String
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        ///<summary>
        ///Wrapping property for 'Effect'. type=Torverex.Content.Model.RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyEffect;
        /// <summary>
        /// The argument is dereferenced at once, so it must not be null. The identifier strings
        /// must match the content model's names exactly.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public IntensityAsW1DEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
        }
        /// <summary>
        /// Returns the reference given to the constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter; the identifier and display name can only be read here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        /// <summary>
        /// The setter stores any RuntimeContentObject it is given and does not check that it is a
        /// 1D effect. The getter returns the raw object, without a typed wrapper.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject Effect
        {
            get { return (global::Torverex.Content.Model.RuntimeContentObject)_propertyEffect.Value; }
            set { _propertyEffect.Value = value; }
        }
        /// <summary>
        /// Method form of the RuntimeContentObject property; it returns the same reference.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
