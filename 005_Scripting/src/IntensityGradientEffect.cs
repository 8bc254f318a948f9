/*
 * Presents a runtime content object to scripts as a gradient effect with four settings:
 * IntensityGradient, GradientWidth, CyclesPerSecond and InvertDirection. The constructor resolves
 * six property handles by string identifier, all in one pass. The accessors then read or write
 * each handle's Value, casting on read, and keep no state of their own. Identifier and DisplayName
 * cannot be set through this class.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class IntensityGradientEffect : IIntensityGradientEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handles for the four gradient settings, all resolved in the constructor and never
        /// reassigned.
        /// </summary>
        private readonly RuntimeProperty _propertyIntensityGradient;
        private readonly RuntimeProperty _propertyGradientWidth;
        private readonly RuntimeProperty _propertyCyclesPerSecond;
        private readonly RuntimeProperty _propertyInvertDirection;
        #endregion

        #region Constructors

        public IntensityGradientEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            
            // The lookups depend on exact identifier strings. The returned handles are stored
            // unchecked and dereferenced by every accessor.
            _propertyIntensityGradient = _runtimeContentObject.FindPropertyByIdentifier("IntensityGradient");
            _propertyGradientWidth = _runtimeContentObject.FindPropertyByIdentifier("GradientWidth");
            _propertyCyclesPerSecond = _runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
            _propertyInvertDirection = _runtimeContentObject.FindPropertyByIdentifier("InvertDirection");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity1DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }
        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of IIntensity1DRenderEffect

        public IntensityGradient IntensityGradient
        {
            // Returns the stored IntensityGradient as cast from the property's current Value.
            get { return (IntensityGradient)_propertyIntensityGradient.Value; }
            set { _propertyIntensityGradient.Value = value; }
        }

        #endregion

        #region Implementation of IIntensityGradientEffect

        public double GradientWidth
        {
            // No range check is made on the width. Zero and negative values are passed through to
            // the property as given.
            get { return (double)_propertyGradientWidth.Value; }
            set { _propertyGradientWidth.Value = value; }
        }

        public double CyclesPerSecond
        {
            // Written as given, so zero or a negative rate reaches the content object unchanged.
            get { return (double)_propertyCyclesPerSecond.Value; }
            set { _propertyCyclesPerSecond.Value = value; }
        }

        public bool InvertDirection
        {
            // A plain flag read and written through the handle, with no side effects in this
            // class.
            get { return (bool)_propertyInvertDirection.Value; }
            set { _propertyInvertDirection.Value = value; }
        }

        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Returns the same instance as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
        #endregion
    }
}
