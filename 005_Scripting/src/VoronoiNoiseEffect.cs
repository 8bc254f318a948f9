/*
 * Presents a runtime content object to scripts as a Voronoi noise effect. Its settings are a
 * distance metric, a noise kind and a Balanced flag. The constructor resolves five property
 * handles by string identifier once. Each accessor reads the handle's Value through a cast to the
 * declared type, or assigns to it directly, with no validation and no local copy.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class VoronoiNoiseEffect: IVoronoiNoiseEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handles for the three noise settings. They are resolved in the constructor and never
        /// reassigned.
        /// </summary>
        private readonly RuntimeProperty _propertyDistanceFunction;
        private readonly RuntimeProperty _propertyKind;
        private readonly RuntimeProperty _propertyBalanced;
        #endregion

        #region Constructors

        public VoronoiNoiseEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The identifiers must match the content object's property names exactly. The handles
            // are stored and used without a null check.
            _propertyDistanceFunction = _runtimeContentObject.FindPropertyByIdentifier("DistanceFunction");
            _propertyKind = _runtimeContentObject.FindPropertyByIdentifier("Kind");
            _propertyBalanced = _runtimeContentObject.FindPropertyByIdentifier("Balanced");
         }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }


        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }

        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of IVoronoiNoiseEffect

        public VoronoiDistanceMetric DistanceFunction
        {
            // The property is named DistanceFunction but is typed as the VoronoiDistanceMetric
            // enum. Values are stored without checking that they are defined members.
            get { return (VoronoiDistanceMetric)_propertyDistanceFunction.Value; }
            set { _propertyDistanceFunction.Value = value; }
        }

        public VoronoiNoiseKind Kind
        {
            // Written as given, with no check against the defined VoronoiNoiseKind values.
            get { return (VoronoiNoiseKind)_propertyKind.Value; }
            set { _propertyKind.Value = value; }
        }

        public bool Balanced
        {
            // A plain flag passed straight through to the property.
            get { return (bool)_propertyBalanced.Value; }
            set { _propertyBalanced.Value = value; }
        }

        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Returns the backing object, identical to the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
        #endregion

    }
}
