/*
 * Exposes a RuntimeContentObject as a solid intensity effect whose single setting is an
 * HdrIntensity. The constructor resolves three handles by name, and the typed properties read or
 * write through them. Identifier and DisplayName are read-only here.
 */
namespace Scripting
{
    public class Solid3DIntensityEffect : ISolid3DIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyValue;

        /// <summary>
        /// The strings have to match the content object's property names. A missing property is
        /// only noticed when it is used.
        /// </summary>
        public Solid3DIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyValue = this._runtimeContentObject.FindPropertyByIdentifier("Value");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return this._runtimeContentObject; }
        }
 
        public string Identifier
        {
            get { return ((string)(this._propertyIdentifier.Value)); }
        }
 
        public string DisplayName
        {
            get { return ((string)(this._propertyDisplayName.Value)); }
        }
 
        /// <summary>
        /// The public property named Value reads and writes the content property also called
        /// "Value". The getter throws InvalidCastException if that property holds a type other than
        /// HdrIntensity.
        /// </summary>
        public Torverex.Scripting.Compatibility.HdrIntensity Value
        {
            get { return ((Torverex.Scripting.Compatibility.HdrIntensity)(this._propertyValue.Value)); }
            set { this._propertyValue.Value = ((Torverex.Scripting.Compatibility.HdrIntensity)(value)); }
        }
        
        /// <summary>
        /// Same reference as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return this._runtimeContentObject;
        }
    }
}
