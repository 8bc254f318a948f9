/*
 * Wraps a runtime content object and exposes it as a typed particle effect. The constructor looks
 * up the Identifier and DisplayName properties and the CreateParticle method by name once and
 * keeps them. Later calls read or invoke those kept members directly, with no further lookup.
 */
using Torverex.Content.Model;

namespace Scripting
{
    public interface ILiveParticleEffect : IColor2DRenderEffect
    {
        void CreateParticle(double offset, double size, double velocity, double gravity, double colorRed, double colorGreen, double colorBlue);
    }

    public class LiveParticleEffect : ILiveParticleEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        private readonly RuntimeContentObjectMethod _methodCreateParticle;

        // Constructor

        public LiveParticleEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // These lookups run only here, so later changes to the content object's members are
            // not picked up by this wrapper.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            _methodCreateParticle = _runtimeContentObject.FindMethodByIdentifier("CreateParticle");
        }

        // ILiveParticleEffect

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // The value is read fresh on each access; the cast throws if the property holds a
            // non-string value, while null passes through.
            get { return (string)_propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        public void CreateParticle(double offset, double size, double velocity, double gravity, double colorRed, double colorGreen, double colorBlue)
        {
            // The array order must match the script method's parameter order, since arguments are
            // passed by position; each double is boxed.
            var parameters = new object[] { offset, size, velocity, gravity, colorRed, colorGreen, colorBlue };

            _methodCreateParticle.Invoke(parameters);
        }
    }
}
