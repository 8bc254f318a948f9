/*
 * Presents a runtime content object to scripts as a running-text effect. The constructor looks up
 * eleven property handles by identifier: Identifier, DisplayName and nine text settings. Each
 * accessor reads the current Value of its handle and casts it to the declared type, or assigns a
 * new Value without validation. Nothing is cached in the wrapper, so several wrappers over the
 * same content object see each other's writes. Identifier and DisplayName are read-only here.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class ScrollTextEffect: IRunningTextEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Nine handles for the text settings. Each is assigned once in the constructor, and the
        /// readonly modifier keeps it from changing afterwards.
        /// </summary>
        private readonly RuntimeProperty _propertyVelocity;
        private readonly RuntimeProperty _propertyChainPaddingFactor;
        private readonly RuntimeProperty _propertyText;
        private readonly RuntimeProperty _propertyFont;
        private readonly RuntimeProperty _propertyResolution;
        private readonly RuntimeProperty _propertyMode;
        private readonly RuntimeProperty _propertySize;
        private readonly RuntimeProperty _propertyHeight;
        private readonly RuntimeProperty _propertyAlignment;
        #endregion

        #region Constructors

        public ScrollTextEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            
            // Every lookup relies on an exact identifier string. The handles are stored unchecked
            // and dereferenced by every accessor below.
            _propertyVelocity = _runtimeContentObject.FindPropertyByIdentifier("Velocity");
            _propertyChainPaddingFactor = _runtimeContentObject.FindPropertyByIdentifier("ChainPaddingFactor");
            _propertyText = _runtimeContentObject.FindPropertyByIdentifier("Text");
            _propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
            _propertyResolution = _runtimeContentObject.FindPropertyByIdentifier("Resolution");
            _propertyMode = _runtimeContentObject.FindPropertyByIdentifier("Mode");
            _propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
            _propertyHeight = _runtimeContentObject.FindPropertyByIdentifier("Height");
            _propertyAlignment = _runtimeContentObject.FindPropertyByIdentifier("Alignment");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }
        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of IRunningTextEffect

        public double Velocity
        {
            // Stored as given. No sign or range check is made, so zero or a negative velocity
            // reaches the content object unchanged.
            get { return (double)_propertyVelocity.Value; }
            set { _propertyVelocity.Value = value; }
        }

        public double ChainPaddingFactor
        {
            // Written without bounds, like the other numeric settings in this class.
            get { return (double)_propertyChainPaddingFactor.Value; }
            set { _propertyChainPaddingFactor.Value = value; }
        }

        public string Text
        {
            // Text is a reference type, so a null stored value comes back as null instead of
            // failing the cast. An empty string is stored as-is.
            get { return (string) _propertyText.Value; }
            set { _propertyText.Value = value; }
        }

        public string Font
        {
            // Only the font's string is stored here. Nothing in this class resolves or validates
            // it.
            get { return (string) _propertyFont.Value; }
            set { _propertyFont.Value = value; }
        }

        public int Resolution
        {
            // Resolution is an integer, unlike the double-typed size and velocity settings. The
            // getter's cast expects an int to be stored.
            get { return (int)_propertyResolution.Value; }
            set { _propertyResolution.Value = value; }
        }

        public RunningTextRenderModes Mode
        {
            // The mode enum is written without a check that the value is a defined member.
            get { return (RunningTextRenderModes)_propertyMode.Value; }
            set { _propertyMode.Value = value; }
        }

        /// <summary>
        /// Size and Height are held in separate properties and are not tied together by this class.
        /// </summary>
        public double Size    
        {
            get { return (double) _propertySize.Value; }
            set { _propertySize.Value = value; }
        }

        public double Height
        {
            get { return (double) _propertyHeight.Value; }
            set { _propertyHeight.Value = value; }
        }

        public RunningTextAlignment Alignment
        {
            // Alignment is stored as the enum value given, with no validation.
            get { return (RunningTextAlignment)_propertyAlignment.Value; }
            set { _propertyAlignment.Value = value; }
        }

        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Returns the same instance as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
        #endregion

 
    }
}
