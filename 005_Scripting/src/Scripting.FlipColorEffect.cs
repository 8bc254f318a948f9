/*
 * Presents a runtime content object as a typed flip color effect. The constructor looks up five
 * named properties once and keeps their handles. Each accessor then reads or writes the live Value
 * of its handle, so no value is held in this object itself. Identifier and DisplayName are
 * read-only through this type, while MappedEffect and both flip flags can be set.
 */
namespace Scripting
{
    public class FlipColorEffect : Scripting.IFlipColorEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFlipHorizontally;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFlipVertically;

        /// <summary>
        /// Passing null throws a NullReferenceException at the first lookup, because the field is
        /// dereferenced right after it is stored.
        /// </summary>
        public FlipColorEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            _propertyFlipHorizontally = _runtimeContentObject.FindPropertyByIdentifier("FlipHorizontally");
            _propertyFlipVertically = _runtimeContentObject.FindPropertyByIdentifier("FlipVertically");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // The string cast lets a null Value through as null, unlike the bool casts below.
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

        public bool FlipHorizontally
        {
            // Unboxes to bool, so a null Value throws NullReferenceException and a Value of any
            // other boxed type throws InvalidCastException.
            get { return (bool)_propertyFlipHorizontally.Value; }
            set { _propertyFlipHorizontally.Value = value; }
        }

        public bool FlipVertically
        {
            get { return (bool)_propertyFlipVertically.Value; }
            set { _propertyFlipVertically.Value = value; }
        }



        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
