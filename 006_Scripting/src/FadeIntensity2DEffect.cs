/*
 * Wraps a runtime content object so that its start and stop intensities can be read and written as
 * HdrIntensity values, and its identifier and display name can be read as strings. Property
 * handles are resolved by name in the constructor and reused for every access. Every access goes
 * straight to the content object's property, so this class holds no copy of any value.
 */
#region Using Directives

using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
    public class FadeIntensity2DEffect : 
        Scripting.IFadeIntensity2DEffect
    {
        /// <summary>
        /// The content object that all of these handles belong to.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyStartIntensity;
        private readonly RuntimeProperty _propertyStopIntensity;
    
        public FadeIntensity2DEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            // The constructor resolves all four lookups up front, so later property access does no
            // name search.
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
            // Reads the live value on each call, so two reads can differ if something else writes
            // the property in between.
            get { return (HdrIntensity)_propertyStartIntensity.Value; }
            set { _propertyStartIntensity.Value = value; }
        }
    
        public HdrIntensity StopIntensity
        {
            get { return (HdrIntensity)_propertyStopIntensity.Value; }
            set { _propertyStopIntensity.Value = value; }
        }
    
        /// <summary>
        /// Gives the same reference that the RuntimeContentObject property returns.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
