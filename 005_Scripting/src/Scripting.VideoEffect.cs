/*
 * Maps a runtime content object onto a typed video effect. The constructor resolves ten named
 * properties once. The accessors then unbox each property's Value on read and write the new value
 * back on set, covering repeat, frame rate, black level, per-channel gamma and aspect ratio.
 * Identifier and DisplayName are read-only through this type. No value is cached here, so every
 * read reflects the property's current state.
 */
using Torverex.Content.Model.ColorEffects;

namespace Scripting
{
    public class VideoEffect : Scripting.IVideoEffect
    {
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyVideo;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRepeat;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFrameRate;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyBlackLevel;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyGammaRed;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyGammaBlue;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyGammaGreen;
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;

        /// <summary>
        /// A null argument throws NullReferenceException at the first lookup, since the stored
        /// field is dereferenced immediately.
        /// </summary>
        public VideoEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyVideo = _runtimeContentObject.FindPropertyByIdentifier("Video");
            _propertyRepeat = _runtimeContentObject.FindPropertyByIdentifier("Repeat");
            _propertyFrameRate = _runtimeContentObject.FindPropertyByIdentifier("FrameRate");
            _propertyBlackLevel = _runtimeContentObject.FindPropertyByIdentifier("BlackLevel");
            _propertyGammaRed = _runtimeContentObject.FindPropertyByIdentifier("GammaRed");
            _propertyGammaBlue = _runtimeContentObject.FindPropertyByIdentifier("GammaBlue");
            _propertyGammaGreen = _runtimeContentObject.FindPropertyByIdentifier("GammaGreen");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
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

        public bool Repeat
        {
            // Unboxes to bool; a null Value throws NullReferenceException.
            get { return (bool)_propertyRepeat.Value; }
            set { _propertyRepeat.Value = value; }
        }

        public double FrameRate
        {
            // FrameRate, BlackLevel and the three gammas all unbox to double, so each Value must
            // hold a double: a boxed float 25f or int 25 throws InvalidCastException on read.
            get { return (double)_propertyFrameRate.Value; }
            set { _propertyFrameRate.Value = value; }
        }

        public double BlackLevel
        {
            get { return (double)_propertyBlackLevel.Value; }
            set { _propertyBlackLevel.Value = value; }
        }

        public double GammaRed
        {
            // Each color channel has its own gamma property, so setting GammaRed leaves GammaBlue
            // and GammaGreen unchanged.
            get { return (double)_propertyGammaRed.Value; }
            set { _propertyGammaRed.Value = value; }
        }

        public double GammaBlue
        {
            get { return (double)_propertyGammaBlue.Value; }
            set { _propertyGammaBlue.Value = value; }
        }

        public double GammaGreen
        {
            get { return (double)_propertyGammaGreen.Value; }
            set { _propertyGammaGreen.Value = value; }
        }

        public AspectRatioMode Ratio
        {
            // Unboxes Value to AspectRatioMode from the imported ColorEffects namespace; a null
            // Value throws NullReferenceException.
            get { return (AspectRatioMode)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }



        /// <summary>
        /// Same reference as the RuntimeContentObject property.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
