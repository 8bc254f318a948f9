/*
 * Presents a runtime content object's intensity gradient, gradient width, cycles per second and
 * invert-direction flag as typed, settable properties, along with its read-only identifier and
 * display name. Handles for the six properties are looked up by identifier when the wrapper is
 * built. Each access then casts or assigns the handle's Value, so the content object holds the
 * only state.
 */
#region Using Directives

using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
    public class IntensityGradientEffect : 
        Scripting.IIntensityGradientEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyIntensityGradient;
        private readonly RuntimeProperty _propertyGradientWidth;
        private readonly RuntimeProperty _propertyCyclesPerSecond;
        /// <summary>
        /// The handles are readonly, so a wrapper stays bound to the content object passed to its
        /// constructor.
        /// </summary>
        private readonly RuntimeProperty _propertyInvertDirection;
    
        public IntensityGradientEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The identifier strings here must match the content object's property identifiers
            // exactly.
            _propertyIntensityGradient = _runtimeContentObject.FindPropertyByIdentifier("IntensityGradient");
            _propertyGradientWidth = _runtimeContentObject.FindPropertyByIdentifier("GradientWidth");
            _propertyCyclesPerSecond = _runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
            _propertyInvertDirection = _runtimeContentObject.FindPropertyByIdentifier("InvertDirection");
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
    
        public IntensityGradient IntensityGradient
        {
            // The getter returns whatever object the property holds, cast to IntensityGradient.
            get { return (IntensityGradient)_propertyIntensityGradient.Value; }
            set { _propertyIntensityGradient.Value = value; }
        }
    
        public double GradientWidth
        {
            get { return (double)_propertyGradientWidth.Value; }
            // A double is stored, so an int passed in, such as 3, arrives as 3.0.
            set { _propertyGradientWidth.Value = value; }
        }
    
        public double CyclesPerSecond
        {
            get { return (double)_propertyCyclesPerSecond.Value; }
            set { _propertyCyclesPerSecond.Value = value; }
        }
    
        public bool InvertDirection
        {
            // The cast expects the stored value to be a bool.
            get { return (bool)_propertyInvertDirection.Value; }
            set { _propertyInvertDirection.Value = value; }
        }
    
        /// <summary>
        /// Yields the same reference as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
