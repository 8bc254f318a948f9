/*
 * Presents a runtime content object as a 3D white-noise effect. It exposes the object's identifier
 * and display name by reading named properties that the constructor looks up once.
 */
namespace Scripting
{
    public class WhiteNoise3DEffect : IWhiteNoiseEffect3D, IIntensity3DRenderEffect, IIntensity3DEffect, IRuntimeContentObject, IRenderEffect, IEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public WhiteNoise3DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            // Each lookup runs once here. Later reads use these stored property handles instead of
            // searching again.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // The value is read on each access and cast to string. A non-string value throws
            // InvalidCastException.
            get { return (string)_propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }

        /// <summary>
        /// Returns the same object as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
