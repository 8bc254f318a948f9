/*
 * Wraps a runtime content object so that its single HdrIntensity value can be read and written,
 * and its identifier and display name can be read. The three handles are looked up once in the
 * constructor, and each access goes straight to the content object.
 */
#region Using Directives

using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
    public class Solid2DIntensityEffect : 
        Scripting.ISolid2DIntensityEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyValue;
    
        public Solid2DIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The wrapper's own Value property is backed by the content property whose identifier
            // is also "Value".
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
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
    
        public HdrIntensity Value
        {
            get { return (HdrIntensity)_propertyValue.Value; }
            // The lowercase value is the setter's argument, and it is written into the Value of
            // the content property handle.
            set { _propertyValue.Value = value; }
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
