/*
 * Presents a RuntimeContentObject to scripts as a color gradient effect with typed properties for
 * the gradient, its width, its speed in cycles per second and its direction. The constructor looks
 * up six named properties and keeps their handles, and each typed property reads or writes through
 * them. Identifier and DisplayName can only be read here, and the other four properties can be
 * read and written. No values are cached, so reads and writes take effect on the shared content
 * object.
 */
namespace Scripting
{
    public class ColorGradientEffect : IColorGradientEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyGradient;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyGradientWidth;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyCyclesPerSecond;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyInvertDirection;

        /// <summary>
        /// The identifier strings have to match the content object's property names. A missing
        /// property is not reported here and only fails when its accessor is used.
        /// </summary>
        public ColorGradientEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            this._runtimeContentObject = runtimeContentObject;
            this._propertyIdentifier = this._runtimeContentObject.FindPropertyByIdentifier("Identifier");
            this._propertyDisplayName = this._runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            this._propertyGradient = this._runtimeContentObject.FindPropertyByIdentifier("Gradient");
            this._propertyGradientWidth = this._runtimeContentObject.FindPropertyByIdentifier("GradientWidth");
            this._propertyCyclesPerSecond = this._runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
            this._propertyInvertDirection = this._runtimeContentObject.FindPropertyByIdentifier("InvertDirection");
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
        /// The getter casts Value to ProPhotoGradient and throws InvalidCastException if Value
        /// holds another type.
        /// </summary>
        public Torverex.Scripting.Compatibility.ProPhotoGradient Gradient
        {
            get { return ((Torverex.Scripting.Compatibility.ProPhotoGradient)(this._propertyGradient.Value)); }
            set { this._propertyGradient.Value = ((Torverex.Scripting.Compatibility.ProPhotoGradient)(value)); }
        }
    
        /// <summary>
        /// No bounds are applied here. A zero or negative width is stored as given, and how it is
        /// treated depends on the content object's consumer.
        /// </summary>
        public double GradientWidth
        {
            get { return ((double)(this._propertyGradientWidth.Value)); }
            set { this._propertyGradientWidth.Value = ((double)(value)); }
        }
 
        /// <summary>
        /// Stored unchanged with no range check, so 0 or a negative rate reaches the content object
        /// as written.
        /// </summary>
        public double CyclesPerSecond
        {
            get { return ((double)(this._propertyCyclesPerSecond.Value)); }
            set { this._propertyCyclesPerSecond.Value = ((double)(value)); }
        }
 
        /// <summary>
        /// Unboxing to bool throws NullReferenceException if Value is null and InvalidCastException
        /// if Value holds a boxed value of any other type.
        /// </summary>
        public bool InvertDirection
        {
            get { return ((bool)(this._propertyInvertDirection.Value)); }
            set { this._propertyInvertDirection.Value = ((bool)(value)); }
        }

        /// <summary>
        /// Gives the same reference as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return this._runtimeContentObject;
        }
    }
}
