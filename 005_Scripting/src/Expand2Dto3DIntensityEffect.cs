/*
 * Wraps a RuntimeContentObject as the scripting view of an effect that takes a 2D effect and a
 * ratio setting, and implements ISpan2DTo3DIntensityEffect. The constructor resolves four
 * properties by name, and each typed property reads or writes the matching handle's Value with a
 * cast. The wrapper holds no copies, so all state lives in the content object.
 */
namespace Scripting
{
    public class Expand2Dto3DIntensityEffect : ISpan2DTo3DIntensityEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        /// <summary>
        /// Bound to the property whose identifier is "_2DEffect", with the leading underscore.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeProperty _property_2DEffect;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;

        public Expand2Dto3DIntensityEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._property_2DEffect = this._runtimeContentObject.FindPropertyByIdentifier("_2DEffect");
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
        /// The setter accepts any RuntimeContentObject, including null, without a type check. The
        /// getter returns null when Value is null.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject _2DEffect
        {
            get { return ((Torverex.Content.Model.RuntimeContentObject)(this._property_2DEffect.Value)); }
            set { this._property_2DEffect.Value = value; }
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
}
