/*
 * Wraps one RuntimeContentObject as a typed bitmap color effect, exposing its named properties as
 * ordinary C# members. The constructor resolves each RuntimeProperty handle once by its string
 * identifier and keeps it in a readonly field. Every getter afterwards casts that handle's Value
 * to the member's type, and every setter writes straight back into it, so this class keeps no copy
 * of the data and always reflects the wrapped object's current state. Identifier and DisplayName
 * can only be read here, while the black level, the three gamma values and the aspect ratio mode
 * can also be written.
 */
namespace Scripting
{
    using Torverex.Content.Model;
    using Torverex.Content.Model.ColorEffects;
    ///<summary>Effect that maps a bitmap into the full space of the color-based presentation.</summary>
    public class BitmapEffect : IBitmapEffect, IColor2DRenderEffect, IColor2DEffect, IRenderEffect, IEffect, IAspectRatioAdaptable, IRuntimeContentObject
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
        ///Wrapping property for 'Image'.
        ///</summary>
        private readonly global::Torverex.Content.Model.RuntimeProperty _propertyImage;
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
        /// The given object must not be null, because the first lookup dereferences it at once.
        /// Lookups are by text, so each identifier string must match the content model's property
        /// name exactly; nothing at compile time ties a field to its property. Any lookup problem
        /// shows up only when the matching member is first used.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public BitmapEffect(global::Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            // record RuntimeContentObject
            _runtimeContentObject = runtimeContentObject;
            // store references to wrapped properties
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyImage = _runtimeContentObject.FindPropertyByIdentifier("Image");
            _propertyBlackLevel = _runtimeContentObject.FindPropertyByIdentifier("BlackLevel");
            _propertyGammaRed = _runtimeContentObject.FindPropertyByIdentifier("GammaRed");
            _propertyGammaBlue = _runtimeContentObject.FindPropertyByIdentifier("GammaBlue");
            _propertyGammaGreen = _runtimeContentObject.FindPropertyByIdentifier("GammaGreen");
            // This Ratio holds an AspectRatioMode from the ColorEffects namespace, not the
            // RatioUsages type that the position-mapped effects use.
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }
        /// <summary>
        /// Returns the same reference the constructor received. Code that holds that object and
        /// code that uses this wrapper therefore work on one shared object.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// There is no setter, so the identifier is read-only through this class.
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
        /// Each gamma channel is its own property, so setting red leaves green and blue as they
        /// were.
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
        /// The setter stores the enum without a cast. The getter's cast back needs the stored value
        /// to be castable to AspectRatioMode.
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
