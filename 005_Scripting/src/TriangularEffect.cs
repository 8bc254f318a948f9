/*
 * Holds two wrappers that present RuntimeContentObject instances to scripts as shape intensity
 * effects: a rectangle and a polygon. Both take a mapped effect, a rotation, a fill-exterior flag
 * and a RatioUsages setting, and the polygon also has an integer side count. Each constructor
 * looks up its named properties once and caches the RuntimeProperty handles. Every typed property
 * then reads or writes a handle's Value through a cast, so neither class keeps copies of values.
 * Identifier and DisplayName are read-only in both classes.
 */
namespace Scripting
{
    /// <summary>
    /// Implements IRectangleIntensityEffect. Its accessors read and write the wrapped content
    /// object through cached handles and add no logic of their own.
    /// </summary>
    public class RectangularIntensityEffect : IRectangleIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRotation;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFillExterior;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;
        
        /// <summary>
        /// The identifier strings have to match the content object's property names. If a lookup
        /// returns null, construction still succeeds and the error appears on the first access to
        /// that property.
        /// </summary>
        public RectangularIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyMappedEffect = this._runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            this._propertyRotation = this._runtimeContentObject.FindPropertyByIdentifier("Rotation");
            this._propertyFillExterior = this._runtimeContentObject.FindPropertyByIdentifier("FillExterior");
            this._propertyRatio = this._runtimeContentObject.FindPropertyByIdentifier("Ratio");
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
        /// The setter accepts any RuntimeContentObject, or null, without a cast. The getter returns
        /// null when Value is null and throws InvalidCastException when Value is of another type.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._propertyMappedEffect.Value)); }
            set { this._propertyMappedEffect.Value = value; }
        }
 
        /// <summary>
        /// Stored as given, with no normalization, so 370 and 10 stay distinct values.
        /// </summary>
        public double Rotation
        {
            get { return ((double)(this._propertyRotation.Value)); }
            set { this._propertyRotation.Value = ((double)(value)); }
        }
 
        /// <summary>
        /// Unboxing throws NullReferenceException if Value is null and InvalidCastException if
        /// Value is not a boxed bool.
        /// </summary>
        public bool FillExterior
        {
            get { return ((bool)(this._propertyFillExterior.Value)); }
            set { this._propertyFillExterior.Value = ((bool)(value)); }
        }
        
        /// <summary>
        /// The getter throws InvalidCastException if Value does not hold a RatioUsages.
        /// </summary>
        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return ((Torverex.Content.Model.PositionMappedEffects.RatioUsages)(this._propertyRatio.Value)); }
            set { this._propertyRatio.Value = ((Torverex.Content.Model.PositionMappedEffects.RatioUsages)(value)); }
        }
        
        /// <summary>
        /// Same reference as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return this._runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Implements IPolygonIntensityEffect and uses the same property names as
    /// RectangularIntensityEffect, plus "Sides". The two classes share no code, so a change to the
    /// common properties has to be made in both.
    /// </summary>
    public class PolygonIntensityEffect : IPolygonIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertySides;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRotation;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFillExterior;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;
        
        /// <summary>
        /// There are five lookups beyond Identifier and DisplayName. Each string has to match the
        /// content object's names, and a missing one fails only when it is accessed.
        /// </summary>
        public PolygonIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyMappedEffect = this._runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            this._propertySides = this._runtimeContentObject.FindPropertyByIdentifier("Sides");
            this._propertyRotation = this._runtimeContentObject.FindPropertyByIdentifier("Rotation");
            this._propertyFillExterior = this._runtimeContentObject.FindPropertyByIdentifier("FillExterior");
            this._propertyRatio = this._runtimeContentObject.FindPropertyByIdentifier("Ratio");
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
        /// Any RuntimeContentObject, or null, is stored without a check.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._propertyMappedEffect.Value)); }
            set { this._propertyMappedEffect.Value = value; }
        }

        /// <summary>
        /// No minimum is enforced here, so 0, 1, 2 or negative side counts reach the content object
        /// as written. The getter needs a boxed int in Value.
        /// </summary>
        public int Sides
        {
            get { return ((int)(this._propertySides.Value)); }
            set { this._propertySides.Value = ((int)(value)); }
        }
    
        /// <summary>
        /// Stored unchanged, with no wrap into a fixed range.
        /// </summary>
        public double Rotation
        {
            get { return ((double)(this._propertyRotation.Value)); }
            set { this._propertyRotation.Value = ((double)(value)); }
        }
 
        /// <summary>
        /// Unboxing throws NullReferenceException on a null Value and InvalidCastException on any
        /// type other than bool.
        /// </summary>
        public bool FillExterior
        {
            get { return ((bool)(this._propertyFillExterior.Value)); }
            set { this._propertyFillExterior.Value = ((bool)(value)); }
        }
        
        /// <summary>
        /// Cast to RatioUsages on read, which throws InvalidCastException for any other type.
        /// </summary>
        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return ((Torverex.Content.Model.PositionMappedEffects.RatioUsages)(this._propertyRatio.Value)); }
            set { this._propertyRatio.Value = ((Torverex.Content.Model.PositionMappedEffects.RatioUsages)(value)); }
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
