/*
 * Gives typed access to a tiling color effect stored in a runtime content object. The constructor
 * caches handles for five named properties. Columns and Rows read and write integer counts
 * straight through those handles, alongside the Identifier, DisplayName and MappedEffect members.
 * Nothing here checks the counts, so zero or negative values reach the underlying property as
 * given.
 */
namespace Scripting
{
    public class TilingColorEffect : Scripting.ITilingColorEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColumns;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRows;

        public TilingColorEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // MappedEffect refers to another runtime content object; its getter casts Value to
            // that type, so a null Value comes back as null.
            _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            _propertyColumns = _runtimeContentObject.FindPropertyByIdentifier("Columns");
            _propertyRows = _runtimeContentObject.FindPropertyByIdentifier("Rows");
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

        public int Columns
        {
            // Value must be a boxed int: a boxed long 3 throws InvalidCastException, and a null
            // Value throws NullReferenceException.
            get { return (int)_propertyColumns.Value; }
            set { _propertyColumns.Value = value; }
        }

        public int Rows
        {
            get { return (int)_propertyRows.Value; }
            set { _propertyRows.Value = value; }
        }



        /// <summary>
        /// Returns the wrapped object, the same reference as the RuntimeContentObject property, so
        /// changes made through either reach the same properties these accessors use.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
