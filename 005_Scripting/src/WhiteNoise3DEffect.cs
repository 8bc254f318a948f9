/*
 * Wraps a RuntimeContentObject as a white noise effect that has only an identifier and a display
 * name and no settings of its own. The constructor caches both handles, and the two read-only
 * properties read their Value as a string.
 */
namespace Scripting
{
    public class WhiteNoise3DEffect : IWhiteNoiseEffect3D
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Only two lookups are made. If either one returns null, the error appears only when that
        /// property is read.
        /// </summary>
        public WhiteNoise3DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return this._runtimeContentObject; }
        }
 
        public string Identifier
        {
            // A null Value comes back as null. Any type other than string throws
            // InvalidCastException.
            get { return ((string)(this._propertyIdentifier.Value)); }
        }
 
        public string DisplayName
        {
            get { return ((string)(this._propertyDisplayName.Value)); }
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
