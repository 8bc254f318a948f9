/*
 * Presents a runtime content object as a typed 2D RGBW effect sequence item for scripts. The
 * constructor looks up each named property once. Most accessors then read or write that property's
 * Value with a direct cast, so reads always show the object's current state and writes go straight
 * into it. PropertyAnimations does more: on read it builds script wrapper instances by reflection,
 * and on write it turns wrappers back into content objects.
 */
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using System;

namespace Scripting
{
    public class RGBWEffect2DSequenceItem : IRGBWEffect2DSequenceItem
    {
        /// <summary>
        /// The wrapped object, returned unchanged by both the RuntimeContentObject property and
        /// GetRuntimeContentObject.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        /// <summary>
        /// Handles resolved once in the constructor by identifier, so accessors never search the
        /// object's properties again.
        /// </summary>
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;

        private readonly RuntimeProperty _propertyPosition;
        private readonly RuntimeProperty _propertySize;
        private readonly RuntimeProperty _propertyAngle;

        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyOffset;
        private readonly RuntimeProperty _propertyIsEnabled;

        private readonly RuntimeProperty _propertyFadeInConfiguration;
        private readonly RuntimeProperty _propertyFadeOutConfiguration;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public RGBWEffect2DSequenceItem(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // Identifier strings must match the content type's property identifiers exactly, since
            // every accessor depends on the handle found here.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");

            _propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
            _propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
            _propertyAngle = _runtimeContentObject.FindPropertyByIdentifier("Angle");

            _propertyStart = _runtimeContentObject.FindPropertyByIdentifier("Start");
            _propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
            _propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
            _propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");

            _propertyFadeInConfiguration = _runtimeContentObject.FindPropertyByIdentifier("FadeInConfiguration");
            _propertyFadeOutConfiguration = _runtimeContentObject.FindPropertyByIdentifier("FadeOutConfiguration");
            _propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        /// <summary>
        /// Identifier and DisplayName have no setter, so scripts can read them through this wrapper
        /// but not change them.
        /// </summary>
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }

        public RuntimeContentObject Effect
        {
            get { return (RuntimeContentObject)_propertyEffect.Value; }
            set { _propertyEffect.Value = value; }
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the stored value is not a Vector2D.
        /// </summary>
        public Vector2D Position
        {
            get { return (Vector2D)_propertyPosition.Value; }
            set { _propertyPosition.Value = value; }
        }

        public Vector2D Size
        {
            get { return (Vector2D)_propertySize.Value; }
            set { _propertySize.Value = value; }
        }

        public double Angle
        {
            get { return (double)_propertyAngle.Value; }
            set { _propertyAngle.Value = value; }
        }

        /// <summary>
        /// Unboxing needs the stored value to be a boxed long exactly; a boxed int, for example,
        /// throws InvalidCastException rather than widening.
        /// </summary>
        public long Start
        {
            get { return (long)_propertyStart.Value; }
            set { _propertyStart.Value = value; }
        }

        public long Length
        {
            get { return (long)_propertyLength.Value; }
            set { _propertyLength.Value = value; }
        }

        public long Offset
        {
            get { return (long)_propertyOffset.Value; }
            set { _propertyOffset.Value = value; }
        }

        public bool IsEnabled
        {
            get { return (bool)_propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        public RuntimeContentObject FadeInConfiguration
        {
            get { return (RuntimeContentObject)_propertyFadeInConfiguration.Value; }
            set { _propertyFadeInConfiguration.Value = value; }
        }

        public RuntimeContentObject FadeOutConfiguration
        {
            get { return (RuntimeContentObject)_propertyFadeOutConfiguration.Value; }
            set { _propertyFadeOutConfiguration.Value = value; }
        }

        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                // Returns null for an unset list before any cast or allocation is attempted.
                if (_propertyPropertyAnimations.Value == null)
                {
                    return null;
                }
                IList<RuntimeContentObject> contentObjects = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
                if (contentObjects == null)
                {
                    return null;
                }
                // The output has one slot per stored entry, so index i always matches
                // contentObjects[i]. A slot stays null when its entry is null, its content class
                // is not in BaseClasses, or no matching type exists. For example, three entries
                // where the second has no Scripting class give [wrapper, null, wrapper].
                IPropertyKeyframing[] output = new IPropertyKeyframing[contentObjects.Count];
                for (int i = 0; i < contentObjects.Count; i++)
                {
                    RuntimeContentObject runtimeContentObject = contentObjects[i];
                    if (runtimeContentObject != null && ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
                    {
                        // The wrapper type name is "Scripting." plus the content type identifier.
                        // Type.GetType with a name that is not assembly-qualified only searches
                        // the calling assembly and the core library.
                        string name = "Scripting." + runtimeContentObject.Type.Identifier;
                        Type type = Type.GetType(name);
                        if (type != null)
                        {
                            // The found type needs a constructor taking one RuntimeContentObject.
                            // The "as" cast leaves the slot null if the created object does not
                            // implement IPropertyKeyframing.
                            output[i] = Activator.CreateInstance(type, new object[] { runtimeContentObject }) as IPropertyKeyframing;
                        }
                    }
                }
                return output;
            }
            set
            {
                // Assigning null clears the stored list entirely instead of storing an empty
                // array.
                if (value == null)
                {
                    _propertyPropertyAnimations.Value = null;
                    return;
                }
                // Order and null entries are kept, and a new array replaces the stored value
                // instead of editing the old list in place.
                RuntimeContentObject[] contentObjects = new RuntimeContentObject[value.Length];
                for (int i = 0; i < contentObjects.Length; i++)
                {
                    contentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
                }
                _propertyPropertyAnimations.Value = contentObjects;
            }
        }

        /// <summary>
        /// Exposes the same object as the RuntimeContentObject property, matching the
        /// GetRuntimeContentObject call the PropertyAnimations setter uses to unwrap its items.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
