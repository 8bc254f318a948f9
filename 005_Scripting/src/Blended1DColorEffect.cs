/*
 * Gives typed access to a runtime content object for a blended one-dimensional color effect. The
 * constructor looks up five named properties once and keeps their handles. Every getter and setter
 * then reads or writes RuntimeProperty.Value directly, so the wrapper holds no values of its own
 * and reflects the object's current state. Effect and BlendMode refer to other content objects.
 */
using Torverex.Content.Model;

namespace Scripting
{
    /// <summary>
    /// Arithmetically-blended color one-dimensional effect.
    /// </summary>
    public class Blended1DColorEffect : IBlended1DColorEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;

        public Blended1DColorEffect(RuntimeContentObject runtimeContentObject)
        {
            // The argument is dereferenced on the next line, so passing null throws
            // NullReferenceException and no wrapper is created.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier(@"Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier(@"DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier(@"Effect");
            _propertyBlendMode = _runtimeContentObject.FindPropertyByIdentifier(@"BlendMode");
            _propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier(@"Opacity");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // Identifier and DisplayName have no setters, so they are read-only through this
            // wrapper; a null stored value comes back as null.
            get { return ((string) (_propertyIdentifier.Value)); }
        }

        public string DisplayName
        {
            get { return ((string) (_propertyDisplayName.Value)); }
        }

        public RuntimeContentObject Effect
        {
            get { return ((RuntimeContentObject) (_propertyEffect.Value)); }
            set { _propertyEffect.Value = value; }
        }

        public RuntimeContentObject BlendMode
        {
            get { return ((RuntimeContentObject) (_propertyBlendMode.Value)); }
            set { _propertyBlendMode.Value = value; }
        }

        public float Opacity
        {
            // Unboxing needs a boxed float: a stored double or int throws InvalidCastException,
            // and a stored null throws NullReferenceException.
            get { return ((float) (_propertyOpacity.Value)); }
            set { _propertyOpacity.Value = (float) value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
