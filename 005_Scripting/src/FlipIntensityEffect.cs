/*
 * Presents a RuntimeContentObject to scripts as a flip effect that refers to a mapped effect and
 * carries two independent flip flags. The constructor caches five property handles looked up by
 * name. Each typed property reads or writes one handle's Value, so state lives only in the content
 * object. Both flags can be set at once, and the code does not make them exclusive.
 */
namespace Scripting
{
    public class FlipIntensityEffect : IFlipIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFlipHorizontally;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFlipVertically;

        /// <summary>
        /// The name strings have to match the content object's property identifiers. A missing
        /// property is not detected until its accessor runs.
        /// </summary>
        public FlipIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyMappedEffect = this._runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            this._propertyFlipHorizontally = this._runtimeContentObject.FindPropertyByIdentifier("FlipHorizontally");
            this._propertyFlipVertically = this._runtimeContentObject.FindPropertyByIdentifier("FlipVertically");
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
        /// The setter passes value straight through, so null is stored as given. The getter's cast
        /// returns null for a null Value.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._propertyMappedEffect.Value)); }
            set { this._propertyMappedEffect.Value = value; }
        }

        /// <summary>
        /// Unboxing throws NullReferenceException if Value is null and InvalidCastException if it
        /// holds anything other than a boxed bool.
        /// </summary>
        public bool FlipHorizontally
        {
            get { return ((bool)(this._propertyFlipHorizontally.Value)); }
            set { this._propertyFlipHorizontally.Value = ((bool)(value)); }
        }

        /// <summary>
        /// Works independently of FlipHorizontally. Setting one flag does not change the other.
        /// </summary>
        public bool FlipVertically
        {
            get { return ((bool)(this._propertyFlipVertically.Value)); }
            set { this._propertyFlipVertically.Value = ((bool)(value)); }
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
