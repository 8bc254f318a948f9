/*
 * Wraps one RuntimeContentObject as a typed live-video color effect, exposing its named properties
 * as C# members. The constructor resolves each RuntimeProperty handle once by its string
 * identifier. Each getter then casts that handle's Value to the member's type, and each setter
 * writes back into it, so the wrapper carries no state beyond the handles and always shows the
 * object's current values. Identifier and DisplayName are read-only here, while the black level,
 * the three gamma values and the aspect ratio mode can also be written.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;
    ///<summary>Effect that projects live video into the full space of the color-based presentation.</summary>
    public class LiveVideoEffect : ILiveVideoEffect, IColor2DRenderEffect, IColor2DEffect, IRenderEffect, IEffect, IAspectRatioAdaptable, IRuntimeContentObject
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
        ///Wrapping property for 'Source'.
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertySource;
        ///<summary>
        ///Wrapping property for 'BlackLevel'. type=System.Double
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyBlackLevel;
        ///<summary>
        ///Wrapping property for 'GammaRed'. type=System.Double
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyGammaRed;
        ///<summary>
        ///Wrapping property for 'GammaBlue'. type=System.Double
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyGammaBlue;
        ///<summary>
        ///Wrapping property for 'GammaGreen'. type=System.Double
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyGammaGreen;
        ///<summary>
        ///Wrapping property for 'Ratio'. type=Torverex.Content.Model.ColorEffects.AspectRatioMode
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyRatio;
        /// <summary>
        /// The argument must not be null, because it is dereferenced immediately. Lookups are by
        /// text, so every identifier must match the content model's property name exactly. A
        /// mismatch surfaces only when the matching member is first used.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public LiveVideoEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertySource = _runtimeContentObject.FindPropertyByIdentifier("Source");
            _propertyBlackLevel = _runtimeContentObject.FindPropertyByIdentifier("BlackLevel");
            _propertyGammaRed = _runtimeContentObject.FindPropertyByIdentifier("GammaRed");
            _propertyGammaBlue = _runtimeContentObject.FindPropertyByIdentifier("GammaBlue");
            _propertyGammaGreen = _runtimeContentObject.FindPropertyByIdentifier("GammaGreen");
            // This Ratio is an AspectRatioMode from the ColorEffects namespace, not the
            // RatioUsages type used by the position-mapped effects.
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }
        /// <summary>
        /// Returns the same reference the constructor received, so this wrapper and other holders
        /// of the object share it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter; the identifier is read-only through this class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        /// <summary>
        /// Read-only here, like Identifier.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        /// <summary>
        /// The getter's cast needs the stored value to be a double. The setter's (double) cast
        /// leaves a double unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double BlackLevel
        {
            get { return (double)_propertyBlackLevel.Value; }
            set { _propertyBlackLevel.Value = (double)value; }
        }
        /// <summary>
        /// Each gamma channel is a separate property, so changing red leaves green and blue
        /// untouched.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double GammaRed
        {
            get { return (double)_propertyGammaRed.Value; }
            set { _propertyGammaRed.Value = (double)value; }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double GammaBlue
        {
            get { return (double)_propertyGammaBlue.Value; }
            set { _propertyGammaBlue.Value = (double)value; }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public double GammaGreen
        {
            get { return (double)_propertyGammaGreen.Value; }
            set { _propertyGammaGreen.Value = (double)value; }
        }
        /// <summary>
        /// The setter stores the enum without a cast. Reading it back needs the stored value to be
        /// castable to AspectRatioMode.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public Torverex.Content.Model.ColorEffects.AspectRatioMode Ratio
        {
            get { return (Torverex.Content.Model.ColorEffects.AspectRatioMode)_propertyRatio.Value; }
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
