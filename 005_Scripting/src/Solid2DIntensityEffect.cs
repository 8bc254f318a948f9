/*
 * Presents a runtime content object to scripts as an effect that holds a single HdrIntensity
 * value. The constructor resolves three property handles by identifier once. The accessors then
 * read the handles' Value through a cast, or write it directly, so the wrapper keeps no copy.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class Solid2DIntensityEffect: ISolid2DIntensityEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handle for the one intensity setting. It is resolved once and never reassigned.
        /// </summary>
        private readonly RuntimeProperty _propertyValue;

        #endregion

        #region Constructors

        public Solid2DIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The property's identifier is "Value", matching the C# property name below. Nothing
            // checks the lookup's result.
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");


        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }
        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of ISolidChannelValueEffect

        public HdrIntensity Value
        {
            // The wrapper's Value property reads and writes the handle's own Value, so the two
            // names refer to the same stored setting.
            get { return (HdrIntensity)_propertyValue.Value; }
            set { _propertyValue.Value = value; }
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
