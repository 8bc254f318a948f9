/*
 * Wraps one RuntimeContentObject as a typed effect that joins two child effects, one for intensity
 * and one for color. The constructor resolves four property handles once by name. Each member then
 * reads or writes that handle's Value directly, so nothing is cached in this class. The two
 * children are held as raw RuntimeContentObject references rather than typed wrappers, and the
 * setters pass on whatever reference they are given without checking what kind of effect it is.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    ///<summary>Maps the color and intensity of separate child 1D effects to the RGB and W channels of the output, respectively.</summary>
    public class ColorAndIntensityAsRgbw1DEffect : IColorAndIntensityAsRgbw1DEffect, IColorAndIntensityAsRgbwEffect, IRGBW1DRenderEffect, IRGBW1DEffect, IRenderEffect, IEffect, IRuntimeContentObject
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
        ///Wrapping property for 'IntensityEffect'. type=Torverex.Content.Model.RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyIntensityEffect;
        ///<summary>
        ///Wrapping property for 'ColorEffect'. type=Torverex.Content.Model.RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyColorEffect;
        /// <summary>
        /// The lookups run once, here. The identifier strings must match the content model's names
        /// exactly. The argument must not be null, because it is dereferenced immediately.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ColorAndIntensityAsRgbw1DEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyIntensityEffect = _runtimeContentObject.FindPropertyByIdentifier("IntensityEffect");
            _propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
        }
        /// <summary>
        /// Returns the reference given to the constructor, which is the same object the property
        /// handles were taken from.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter, so the identifier can only be read through this wrapper.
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
        /// Returns the raw child object; no typed wrapper is built for it here. The setter assigns
        /// the new reference without any check.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject IntensityEffect
        {
            get { return (global::Torverex.Content.Model.RuntimeContentObject)_propertyIntensityEffect.Value; }
            set { _propertyIntensityEffect.Value = value; }
        }
        /// <summary>
        /// The color child is stored apart from the intensity child, so replacing one leaves the
        /// other in place.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject ColorEffect
        {
            get { return (global::Torverex.Content.Model.RuntimeContentObject)_propertyColorEffect.Value; }
            set { _propertyColorEffect.Value = value; }
        }
        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
