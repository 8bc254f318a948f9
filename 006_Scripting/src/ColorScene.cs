/*
 * Wraps one RuntimeContentObject so script code can read and write a color scene's stored data as
 * typed values. The constructor looks up each named property handle once and keeps it in a
 * readonly field. After that, every getter casts the handle's current Value and every setter
 * assigns straight to it, so the wrapper keeps no copy of the data. Identifier and DisplayName
 * have only getters here. RuntimeContentObject and GetRuntimeContentObject both return the same
 * wrapped object.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class ColorScene : IColorScene, IContentScene, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyValues;
        private readonly RuntimeProperty _propertyFunctionPositions;
        private readonly RuntimeProperty _propertyFunctionSizes;
        public ColorScene(RuntimeContentObject runtimeContentObject)
        {
            // The object must be stored first, because each lookup below goes through this field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValues = _runtimeContentObject.FindPropertyByIdentifier("Values");
            _propertyFunctionPositions = _runtimeContentObject.FindPropertyByIdentifier("FunctionPositions");
            _propertyFunctionSizes = _runtimeContentObject.FindPropertyByIdentifier("FunctionSizes");
        }
        public RuntimeContentObject RuntimeContentObject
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
        public CollectionPropertyValue<ProPhotoColor> Values
        {
            // A null stored value comes back as null. A value of any other collection type makes
            // the cast throw an InvalidCastException.
            get { return (CollectionPropertyValue<ProPhotoColor>)_propertyValues.Value; }
            set { _propertyValues.Value = value; }
        }
        public CollectionPropertyValue<Vector3D> FunctionPositions
        {
            get { return (CollectionPropertyValue<Vector3D>)_propertyFunctionPositions.Value; }
            set { _propertyFunctionPositions.Value = value; }
        }
        public CollectionPropertyValue<Size3D> FunctionSizes
        {
            get { return (CollectionPropertyValue<Size3D>)_propertyFunctionSizes.Value; }
            set { _propertyFunctionSizes.Value = value; }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
