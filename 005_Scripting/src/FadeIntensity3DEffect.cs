/*
 * Exposes a RuntimeContentObject as a fade intensity effect, with start and stop intensities typed
 * as HdrIntensity. The constructor looks up four named properties once. Each accessor then reads
 * or writes the matching handle's Value, so the wrapper itself keeps no intensity values.
 * Identifier and DisplayName are read-only here.
 */
namespace Scripting
{
    public class FadeIntensity3DEffect : IFadeIntensity3DEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyStartIntensity;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyStopIntensity;

        /// <summary>
        /// The lookup strings have to match the content object's property names. A property that
        /// cannot be found causes no error until it is first accessed.
        /// </summary>
        public FadeIntensity3DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyStartIntensity = this._runtimeContentObject.FindPropertyByIdentifier("StartIntensity");
            this._propertyStopIntensity = this._runtimeContentObject.FindPropertyByIdentifier("StopIntensity");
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
        /// Read through a cast to HdrIntensity, which throws InvalidCastException if Value holds
        /// another type. The setter writes value as given, with no clamping.
        /// </summary>
        public Torverex.Scripting.Compatibility.HdrIntensity StartIntensity
        {
            get { return ((Torverex.Scripting.Compatibility.HdrIntensity)(this._propertyStartIntensity.Value)); }
            set { this._propertyStartIntensity.Value = ((Torverex.Scripting.Compatibility.HdrIntensity)(value)); }
        }

        /// <summary>
        /// Nothing here orders the two intensities, so StopIntensity may be lower than, equal to or
        /// higher than StartIntensity.
        /// </summary>
        public Torverex.Scripting.Compatibility.HdrIntensity StopIntensity
        {
            get { return ((Torverex.Scripting.Compatibility.HdrIntensity)(this._propertyStopIntensity.Value)); }
            set { this._propertyStopIntensity.Value = ((Torverex.Scripting.Compatibility.HdrIntensity)(value)); }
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
