/*
 * Presents a runtime content object to scripts as an effect whose single setting, Scene, is
 * another content object. The constructor resolves three property handles by identifier once. The
 * accessors then read or write the handles' Value directly, so the wrapper holds no copy of its
 * own.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class IntensitySceneEffect : IIntensitySceneEffect
	{
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handle for the nested Scene object. It is resolved once and never reassigned.
        /// </summary>
        private readonly RuntimeProperty _propertyScene;
        #endregion

        #region Constructors

        public IntensitySceneEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The identifier must match the content object's property name exactly. The result is
            // not checked.
            _propertyScene = _runtimeContentObject.FindPropertyByIdentifier("Scene");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }

        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of IIntensitySceneEffect

        public RuntimeContentObject Scene
        {
            // Returns the nested content object itself. A null stored value passes through the
            // reference cast as null.
            get { return (RuntimeContentObject)_propertyScene.Value; }
            set { _propertyScene.Value = value; }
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
