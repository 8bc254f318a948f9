/*
 * Exposes a runtime content object's text-rendering settings as typed, settable properties:
 * velocity, chain padding factor, text, font, resolution, mode, size, height, alignment,
 * anti-aliasing and sharpness. It also exposes a read-only identifier and display name. The
 * constructor resolves all thirteen property handles by identifier in one pass. After that, each
 * getter casts the handle's current Value to the declared type, and each setter writes back
 * through the same handle. Because no value is cached, the wrapper and any other code using the
 * content object always see the same data.
 */
#region Using Directives

using System;
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
    /// <summary>
    /// The class name differs from the interface it implements; interface callers reach the same
    /// members.
    /// </summary>
    public class ScrollTextEffect : 
        Scripting.IRunningTextEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyVelocity;
        private readonly RuntimeProperty _propertyChainPaddingFactor;
        private readonly RuntimeProperty _propertyText;
        private readonly RuntimeProperty _propertyFont;
        private readonly RuntimeProperty _propertyResolution;
        private readonly RuntimeProperty _propertyMode;
        private readonly RuntimeProperty _propertySize;
        private readonly RuntimeProperty _propertyHeight;
        private readonly RuntimeProperty _propertyAlignment;
        private readonly RuntimeProperty _propertyAntiAlias;
        /// <summary>
        /// Every one of these handles is readonly and tied to the one content object.
        /// </summary>
        private readonly RuntimeProperty _propertySharpness;
    
        /// <summary>
        /// Each string must match a property identifier on the content object, because these
        /// handles are used unchanged for the life of the wrapper.
        /// </summary>
        public ScrollTextEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyVelocity = _runtimeContentObject.FindPropertyByIdentifier("Velocity");
            _propertyChainPaddingFactor = _runtimeContentObject.FindPropertyByIdentifier("ChainPaddingFactor");
            _propertyText = _runtimeContentObject.FindPropertyByIdentifier("Text");
            _propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
            _propertyResolution = _runtimeContentObject.FindPropertyByIdentifier("Resolution");
            _propertyMode = _runtimeContentObject.FindPropertyByIdentifier("Mode");
            _propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
            _propertyHeight = _runtimeContentObject.FindPropertyByIdentifier("Height");
            _propertyAlignment = _runtimeContentObject.FindPropertyByIdentifier("Alignment");
            _propertyAntiAlias = _runtimeContentObject.FindPropertyByIdentifier("AntiAlias");
            _propertySharpness = _runtimeContentObject.FindPropertyByIdentifier("Sharpness");
        }
    
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
    
        public String Identifier
        {
            get { return (String)_propertyIdentifier.Value; }
        }
    
        public String DisplayName
        {
            get { return (String)_propertyDisplayName.Value; }
        }
    
        public double Velocity
        {
            // Velocity and the other double members expect the stored value to be a double.
            get { return (double)_propertyVelocity.Value; }
            set { _propertyVelocity.Value = value; }
        }
    
        public double ChainPaddingFactor
        {
            get { return (double)_propertyChainPaddingFactor.Value; }
            set { _propertyChainPaddingFactor.Value = value; }
        }
    
        public String Text
        {
            // Text and Font are strings, so a null stored value reads back as null. The int,
            // double, bool and enum getters cannot return null.
            get { return (String)_propertyText.Value; }
            set { _propertyText.Value = value; }
        }
    
        public String Font
        {
            get { return (String)_propertyFont.Value; }
            set { _propertyFont.Value = value; }
        }
    
        public int Resolution
        {
            // The setter takes an int, so the stored value is an int and this cast reads it back
            // unchanged.
            get { return (int)_propertyResolution.Value; }
            set { _propertyResolution.Value = value; }
        }
    
        public RunningTextRenderModes Mode
        {
            // The stored value must be a RunningTextRenderModes for this cast to succeed.
            get { return (RunningTextRenderModes)_propertyMode.Value; }
            set { _propertyMode.Value = value; }
        }
    
        public double Size
        {
            get { return (double)_propertySize.Value; }
            set { _propertySize.Value = value; }
        }
    
        public double Height
        {
            get { return (double)_propertyHeight.Value; }
            set { _propertyHeight.Value = value; }
        }
    
        public RunningTextAlignment Alignment
        {
            // The stored value must be a RunningTextAlignment for this cast to succeed.
            get { return (RunningTextAlignment)_propertyAlignment.Value; }
            set { _propertyAlignment.Value = value; }
        }
    
        public bool AntiAlias
        {
            // The stored value must be a bool for this cast to succeed.
            get { return (bool)_propertyAntiAlias.Value; }
            set { _propertyAntiAlias.Value = value; }
        }
    
        public int Sharpness
        {
            // Sharpness is an int like Resolution, so a fractional value has to be converted
            // before it is assigned.
            get { return (int)_propertySharpness.Value; }
            set { _propertySharpness.Value = value; }
        }
    
        /// <summary>
        /// Returns the same reference that the RuntimeContentObject property returns.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
