/*
 * Wraps a runtime content object as a rotate color effect. The constructor resolves the
 * Identifier, DisplayName, MappedEffect and Angle properties by name, and each get or set is then
 * forwarded to the cached property's Value. Only MappedEffect and Angle are writable here.
 */
namespace Scripting
{
    public class RotateColorEffect : Scripting.IRotateColorEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyAngle;

        /// <summary>
        /// Lookups run once, so the handles stay bound to this object's properties for the
        /// wrapper's lifetime; a null argument throws at the first lookup.
        /// </summary>
        public RotateColorEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            _propertyAngle = _runtimeContentObject.FindPropertyByIdentifier("Angle");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }

        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyMappedEffect.Value; }
            set { _propertyMappedEffect.Value = value; }
        }

        public double Angle
        {
            // Unboxing needs an exact double: a Value holding a boxed int 90 throws
            // InvalidCastException rather than becoming 90.0.
            get { return (double)_propertyAngle.Value; }
            set { _propertyAngle.Value = value; }
        }



        /// <summary>
        /// Hands back the wrapped object itself, the same reference the RuntimeContentObject
        /// property gives.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
