/*
 * Wraps one RuntimeContentObject as a typed effect that spans a single 1D RGBW child effect over
 * 2D space. The constructor resolves the handles once by name. After that, each member reads or
 * writes its handle's Value, so the wrapper always shows the object's current state and stores
 * nothing of its own. The child is held as a raw RuntimeContentObject, and the ratio is held as a
 * RatioUsages value.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.PositionMappedEffects;
    ///<summary>Effect to expand a child 1D RGBW effect to 2D space.</summary>
    public class Expand1Dto2DRGBWEffect : ISpan1DTo2DRGBWEffect, ISpan1DTo2DEffect, IRatioAdaptable, IRGBW2DRenderEffect, IRGBW2DEffect, IRenderEffect, IEffect, IRuntimeContentObject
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
        ///Wrapping property for '_1DEffect'. type=Torverex.Content.Model.RuntimeContentObject
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _property_1DEffect;
        ///<summary>
        ///Wrapping property for 'Ratio'. type=Torverex.Content.Model.PositionMappedEffects.RatioUsages
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyRatio;
        /// <summary>
        /// The argument is dereferenced at once, so it must not be null. The identifier strings,
        /// including the underscore-prefixed one, must match the content model's names exactly,
        /// because lookup is by text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public Expand1Dto2DRGBWEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The identifier keeps the leading underscore, matching the member name _1DEffect
            // below.
            _property_1DEffect = _runtimeContentObject.FindPropertyByIdentifier("_1DEffect");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }
        /// <summary>
        /// Returns the same reference the constructor received.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter; the identifier and display name are read-only here.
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
        /// Gets or replaces the child as a raw RuntimeContentObject. The setter does not check that
        /// the object is a 1D RGBW effect.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject _1DEffect
        {
            get { return (global::Torverex.Content.Model.RuntimeContentObject)_property_1DEffect.Value; }
            set { _property_1DEffect.Value = value; }
        }
        /// <summary>
        /// The getter's cast needs the stored value to be castable to RatioUsages. The setter
        /// stores the enum as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return (Torverex.Content.Model.PositionMappedEffects.RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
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
