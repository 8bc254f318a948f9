/*
 * Wraps a RuntimeContentObject as a color fade effect, with a ProPhotoGradient of colors and a
 * rate in cycles per second. The constructor resolves four named properties once. Each typed
 * property then reads or writes the matching handle's Value, so the wrapper holds no copies. The
 * colors use the same ProPhotoGradient type as the gradient in ColorGradientEffect.
 */
namespace Scripting
{
    public class SolidColorFadeEffect : ISolidColorFadeEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColors;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyCyclesPerSecond;

        /// <summary>
        /// The name strings have to match the content object's property names. A property that is
        /// not found raises no error until its accessor is called.
        /// </summary>
        public SolidColorFadeEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyColors = this._runtimeContentObject.FindPropertyByIdentifier("Colors");
            this._propertyCyclesPerSecond = this._runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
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
        /// The getter throws InvalidCastException if Value holds something other than a
        /// ProPhotoGradient.
        /// </summary>
        public Torverex.Scripting.Compatibility.ProPhotoGradient Colors
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoGradient)(this._propertyColors.Value)); }
            set { this._propertyColors.Value = ((Torverex.Scripting.Compatibility.ProPhotoGradient)(value)); }
        }
    
        /// <summary>
        /// Not range-checked here, so zero or negative rates are stored as given.
        /// </summary>
        public double CyclesPerSecond
        {
            get { return ((double)(this._propertyCyclesPerSecond.Value)); }
            set { this._propertyCyclesPerSecond.Value = ((double)(value)); }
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
