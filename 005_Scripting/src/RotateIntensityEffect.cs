/*
 * Wraps a RuntimeContentObject as a rotation effect that points at a mapped effect and stores an
 * angle. The constructor looks up four properties by name and keeps their handles, and each
 * accessor goes through those handles to the content object. No values are copied into this class.
 */
namespace Scripting
{
    public class RotateIntensityEffect : IRotateIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyAngle;

        /// <summary>
        /// The identifiers have to match the content object's property names. A lookup that finds
        /// nothing fails only when that property is accessed.
        /// </summary>
        public RotateIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyMappedEffect = this._runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            this._propertyAngle = this._runtimeContentObject.FindPropertyByIdentifier("Angle");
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
        /// Any RuntimeContentObject, or null, can be assigned, with no type check.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._propertyMappedEffect.Value)); }
            set { this._propertyMappedEffect.Value = value; }
        }
 
        /// <summary>
        /// Stored exactly as given: the angle is not normalized here, so values such as 450 or -90
        /// reach the content object unchanged. The getter throws InvalidCastException unless Value
        /// holds a boxed double.
        /// </summary>
        public double Angle
        {
            get { return ((double)(this._propertyAngle.Value)); }
            set { this._propertyAngle.Value = ((double)(value)); }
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
