/*
 * Exposes a runtime content object's function kind, amplitude, offset, frequency, phase and speed
 * as typed properties, plus its read-only identifier and display name. The constructor resolves
 * each property handle once by its identifier. After that, getters cast the handle's current Value
 * to the declared type, and setters write the new value back through the same handle. The content
 * object stays the single place where these values live.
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
    /// The class name differs from the interface it implements; callers that hold the interface
    /// reach the same members.
    /// </summary>
    public class IntensityFunctionEffect : 
        Scripting.ITrigonometricIntensityEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyFunction;
        private readonly RuntimeProperty _propertyAmplitude;
        private readonly RuntimeProperty _propertyOffset;
        private readonly RuntimeProperty _propertyFrequency;
        private readonly RuntimeProperty _propertyPhase;
        private readonly RuntimeProperty _propertySpeed;
    
        /// <summary>
        /// Runs eight lookups by exact identifier, and the handles are kept for every later read
        /// and write.
        /// </summary>
        public IntensityFunctionEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyFunction = _runtimeContentObject.FindPropertyByIdentifier("Function");
            _propertyAmplitude = _runtimeContentObject.FindPropertyByIdentifier("Amplitude");
            _propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
            _propertyFrequency = _runtimeContentObject.FindPropertyByIdentifier("Frequency");
            _propertyPhase = _runtimeContentObject.FindPropertyByIdentifier("Phase");
            _propertySpeed = _runtimeContentObject.FindPropertyByIdentifier("Speed");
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
    
        public MathEffectFunctionKind Function
        {
            // The stored value must be a MathEffectFunctionKind for this cast to succeed.
            get { return (MathEffectFunctionKind)_propertyFunction.Value; }
            set { _propertyFunction.Value = value; }
        }
    
        public double Amplitude
        {
            // The setter receives a double, so an assignment such as Amplitude = 2 converts to 2.0
            // before it is stored, and this cast then reads it back as 2.0.
            get { return (double)_propertyAmplitude.Value; }
            set { _propertyAmplitude.Value = value; }
        }
    
        public double Offset
        {
            get { return (double)_propertyOffset.Value; }
            set { _propertyOffset.Value = value; }
        }
    
        public double Frequency
        {
            get { return (double)_propertyFrequency.Value; }
            // Writes go directly to the content property; nothing here checks the range of the
            // value.
            set { _propertyFrequency.Value = value; }
        }
    
        public double Phase
        {
            get { return (double)_propertyPhase.Value; }
            set { _propertyPhase.Value = value; }
        }
    
        public double Speed
        {
            // Like the other members, Speed holds no backing field of its own and always reflects
            // the content object.
            get { return (double)_propertySpeed.Value; }
            set { _propertySpeed.Value = value; }
        }
    
        /// <summary>
        /// Returns the same reference that the RuntimeContentObject property exposes.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
