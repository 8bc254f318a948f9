/*
 * Gives typed access to a runtime content object's start and stop intensities, and to its
 * identifier and display name. The constructor looks up each named property once and keeps the
 * handle. Each getter or setter then reads or writes that handle's Value directly, so this wrapper
 * caches no values. A change made elsewhere on the same content object shows on the next read.
 */
#region Using Directives

using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
    /// <summary>
    /// Identifier and DisplayName have no setter, so callers of this wrapper can read them but not
    /// change them.
    /// </summary>
    public class FadeIntensity1DEffect : 
        Scripting.IFadeIntensity1DEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyStartIntensity;
        private readonly RuntimeProperty _propertyStopIntensity;
    
        public FadeIntensity1DEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            // Each string must match a property identifier on the content object. The resulting
            // handles are readonly and stay fixed for the wrapper's lifetime.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyStartIntensity = _runtimeContentObject.FindPropertyByIdentifier("StartIntensity");
            _propertyStopIntensity = _runtimeContentObject.FindPropertyByIdentifier("StopIntensity");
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
    
        public HdrIntensity StartIntensity
        {
            // The cast expects the stored value to already be an HdrIntensity.
            get { return (HdrIntensity)_propertyStartIntensity.Value; }
            set { _propertyStartIntensity.Value = value; }
        }
    
        public HdrIntensity StopIntensity
        {
            get { return (HdrIntensity)_propertyStopIntensity.Value; }
            set { _propertyStopIntensity.Value = value; }
        }
    
        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
