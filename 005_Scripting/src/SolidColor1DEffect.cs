/*
 * Exposes a RuntimeContentObject as a solid color effect whose one setting is a ProPhotoColor. The
 * constructor caches three handles found by name, and each typed property reads or writes one of
 * them. No copies of values are kept, so the content object remains the only store.
 */
namespace Scripting
{
    public class SolidColor1DEffect : ISolidColor1DEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyValue;

        /// <summary>
        /// The lookup names have to match the content object's property names. A missing property
        /// fails only when it is first used.
        /// </summary>
        public SolidColor1DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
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
        /// The setter stores value as given. The getter throws InvalidCastException if the content
        /// property holds anything other than a ProPhotoColor.
        /// </summary>
        public Torverex.Scripting.Compatibility.ProPhotoColor Value
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoColor)(this._propertyValue.Value)); }
            set { this._propertyValue.Value = ((Torverex.Scripting.Compatibility.ProPhotoColor)(value)); }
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
