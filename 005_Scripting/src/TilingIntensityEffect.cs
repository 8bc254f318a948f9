/*
 * Presents a RuntimeContentObject as a tiling effect that refers to a mapped effect and has
 * integer column and row counts. The constructor caches five property handles found by name, and
 * each typed property reads or writes one of them. The counts are passed through unchanged, so the
 * content object and its consumers deal with any limits. Identifier and DisplayName are read-only.
 */
namespace Scripting
{
    public class TilingIntensityEffect : ITilingIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColumns;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRows;

        /// <summary>
        /// These identifiers have to match the content object's property names. A missing one
        /// surfaces only when its accessor is used.
        /// </summary>
        public TilingIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyMappedEffect = this._runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            this._propertyColumns = this._runtimeContentObject.FindPropertyByIdentifier("Columns");
            this._propertyRows = this._runtimeContentObject.FindPropertyByIdentifier("Rows");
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
        /// A null assignment is stored as given.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._propertyMappedEffect.Value)); }
            set { this._propertyMappedEffect.Value = value; }
        }

        /// <summary>
        /// Unboxing needs a boxed int. A boxed long or double in Value throws InvalidCastException.
        /// No check stops 0 or negative counts.
        /// </summary>
        public int Columns
        {
            get { return ((int)(this._propertyColumns.Value)); }
            set { this._propertyColumns.Value = ((int)(value)); }
        }

        /// <summary>
        /// Same rules as Columns, and the two counts are independent of each other.
        /// </summary>
        public int Rows
        {
            get { return ((int)(this._propertyRows.Value)); }
            set { this._propertyRows.Value = ((int)(value)); }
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
