/*
 * Wraps one RuntimeContentObject as a typed clipping intensity effect for scripts. The constructor
 * resolves each named property once and keeps the RuntimeProperty handles, and each typed property
 * then reads or writes that handle's Value through a cast. The class keeps no copies of values, so
 * every get and set goes to the underlying content object. Identifier and DisplayName are
 * read-only here, while the mapped effect, the offsets and the sizes can also be assigned.
 */
namespace Scripting
{
    public class ClippingIntensityEffect : IClippingIntensityEffect
    {
        /// <summary>
        /// The wrapped object is set once and shared with callers through RuntimeContentObject and
        /// GetRuntimeContentObject, so changes made through either one are seen by this wrapper.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyOffsetX;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyOffsetY;
        private readonly Torverex.Content.Model.RuntimeProperty _propertySizeX;
        private readonly Torverex.Content.Model.RuntimeProperty _propertySizeY;
        
        /// <summary>
        /// Lookups happen only here, using the exact identifier strings, which have to match the
        /// names the content object uses. If a lookup yields null, construction still succeeds and
        /// the error appears on the first get or set of that property.
        /// </summary>
        public ClippingIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyMappedEffect = this._runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            this._propertyOffsetX = this._runtimeContentObject.FindPropertyByIdentifier("OffsetX");
            this._propertyOffsetY = this._runtimeContentObject.FindPropertyByIdentifier("OffsetY");
            this._propertySizeX = this._runtimeContentObject.FindPropertyByIdentifier("SizeX");
            this._propertySizeY = this._runtimeContentObject.FindPropertyByIdentifier("SizeY");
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
        /// The setter stores value without a cast, so null is accepted. The getter's reference cast
        /// returns null for a null Value and throws InvalidCastException if Value holds an object
        /// of another type.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._propertyMappedEffect.Value)); }
            set { this._propertyMappedEffect.Value = value; }
        }
 
        /// <summary>
        /// Unboxing to double needs an exact type match: a boxed int or float in Value makes the
        /// getter throw InvalidCastException, and a null Value throws NullReferenceException.
        /// </summary>
        public double OffsetX
        {
            get { return ((double)(this._propertyOffsetX.Value)); }
            set { this._propertyOffsetX.Value = ((double)(value)); }
        }
 
        public double OffsetY
        {
            get { return ((double)(this._propertyOffsetY.Value)); }
            set { this._propertyOffsetY.Value = ((double)(value)); }
        }
 
        /// <summary>
        /// SizeX and SizeY work like the offsets. No range check is made here, so zero or negative
        /// sizes reach the content object unchanged.
        /// </summary>
        public double SizeX
        {
            get { return ((double)(this._propertySizeX.Value)); }
            set { this._propertySizeX.Value = ((double)(value)); }
        }
 
        public double SizeY
        {
            get { return ((double)(this._propertySizeY.Value)); }
            set { this._propertySizeY.Value = ((double)(value)); }
        }
        
        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return this._runtimeContentObject;
        }
    }
}
