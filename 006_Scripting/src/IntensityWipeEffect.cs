/*
 * Gives typed access to a runtime content object's out intensity, in intensity and soft edge
 * width, plus its identifier and display name. The constructor resolves each named property once.
 * Getters and setters then work directly on those handles, so every read shows the content
 * object's current value and every write changes it at once.
 */
#region Using Directives

using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
    public class IntensityWipeEffect : 
        Scripting.IIntensityWipeEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyOutIntensity;
        private readonly RuntimeProperty _propertyInIntensity;
        /// <summary>
        /// One handle is kept for each property the wrapper exposes.
        /// </summary>
        private readonly RuntimeProperty _propertySoftEdgeWidth;
    
        public IntensityWipeEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // These lookups run once, so later property reads and writes do no search by name.
            _propertyOutIntensity = _runtimeContentObject.FindPropertyByIdentifier("OutIntensity");
            _propertyInIntensity = _runtimeContentObject.FindPropertyByIdentifier("InIntensity");
            _propertySoftEdgeWidth = _runtimeContentObject.FindPropertyByIdentifier("SoftEdgeWidth");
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
    
        public HdrIntensity OutIntensity
        {
            // The cast succeeds only if the stored value is an HdrIntensity.
            get { return (HdrIntensity)_propertyOutIntensity.Value; }
            set { _propertyOutIntensity.Value = value; }
        }
    
        public HdrIntensity InIntensity
        {
            get { return (HdrIntensity)_propertyInIntensity.Value; }
            set { _propertyInIntensity.Value = value; }
        }
    
        public double SoftEdgeWidth
        {
            // Reads the stored double as is; no clamping is applied here.
            get { return (double)_propertySoftEdgeWidth.Value; }
            set { _propertySoftEdgeWidth.Value = value; }
        }
    
        /// <summary>
        /// Returns the object the wrapper was built around, the same reference as the
        /// RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
