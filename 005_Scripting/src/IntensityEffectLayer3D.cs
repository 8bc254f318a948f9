/*
 * Presents a layer stored as a RuntimeContentObject through typed properties for scripts. The
 * constructor caches seven RuntimeProperty handles looked up by identifier. Every accessor casts
 * or assigns its handle's Value directly, so the wrapper shows the content object's current values
 * and writes through at once. PropertyAnimations uses reflection to turn the stored list into
 * IPropertyKeyframing wrappers, and it unwraps an assigned array back into content objects at the
 * same positions.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
    public class IntensityEffectLayer3D : IIntensityEffectLayer3D
    {
        /// <summary>
        /// Holds the layer's content object, from which every handle below is taken.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public IntensityEffectLayer3D(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // Runs each identifier lookup once. A null runtimeContentObject fails on this line.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
            _propertyStart = _runtimeContentObject.FindPropertyByIdentifier("Start");
            _propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
            _propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
            _propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        /// <summary>
        /// Has no setter, like DisplayName, so both stay read-only through this wrapper.
        /// </summary>
        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject Effect
        {
            get { return (RuntimeContentObject) _propertyEffect.Value; }
            set { _propertyEffect.Value = value; }
        }

        public long Start
        {
            // Needs a boxed long, because a boxed int or a null makes the unboxing throw.
            get { return (long) _propertyStart.Value; }
            set { _propertyStart.Value = value; }
        }

        public long Length
        {
            get { return (long) _propertyLength.Value; }
            set { _propertyLength.Value = value; }
        }

        public bool IsEnabled
        {
            // Unboxes a bool under the same rule as Start and Length.
            get { return (bool) _propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                // Returns null when no list is stored, rather than an empty array.
                if (_propertyPropertyAnimations.Value == null)
                    return null;

                var rco = (IList<RuntimeContentObject>) _propertyPropertyAnimations.Value;
                if (rco == null)
                    return null;

                // The result array matches the stored list's length. For [A, null, B], with A
                // listed in ScriptClassesInfo.BaseClasses and resolving to a type, and B unlisted,
                // the result is [wrapper of A, null, null].
                var pkfc = new IPropertyKeyframing[rco.Count];

                for (var i = 0; i < rco.Count; i++)
                {
                    var runtimeContentObject = rco[i];
                    if (runtimeContentObject == null)
                        continue;
                    
                    var scriptClassType = runtimeContentObject.Type;
                    // Skips elements whose content class identifier is absent from
                    // ScriptClassesInfo.BaseClasses.
                    if (!ScriptClassesInfo.BaseClasses.Contains(scriptClassType.ContentClass.Identifier))
                        continue;

                    // Builds the type name by prefixing the type identifier with "Scripting.".
                    // Type.GetType with false returns null on a miss and searches only the calling
                    // assembly and the core library when no assembly name is given.
                    var assemblyReference = "Scripting." + scriptClassType.Identifier;
                    var typeOfObject = Type.GetType(assemblyReference, false);
                    if (typeOfObject == null)
                        continue;

                    // Activator throws if the type lacks a constructor that takes the content
                    // object. The as cast stores null for a type that is not an
                    // IPropertyKeyframing. Wrappers are rebuilt on every read.
                    var t = Activator.CreateInstance(typeOfObject, runtimeContentObject) as IPropertyKeyframing;
                    pkfc[i] = t;
                }

                return pkfc;
            }
            set
            {
                // Null clears the stored list.
                if (value == null)
                {
                    _propertyPropertyAnimations.Value = null;
                    return;
                }

                var runtimeContentObjects =
                    new RuntimeContentObject[value.Length];

                for (var i = 0; i < runtimeContentObjects.Length; i++)
                {
                    // Each non-null wrapper gives back its content object, and null stays null, so
                    // the positions are kept.
                    runtimeContentObjects[i] = value[i] != null
                        ? value[i].GetRuntimeContentObject()
                        : null;
                }

                _propertyPropertyAnimations.Value = runtimeContentObjects;
            }
        }

        /// <summary>
        /// Returns the same object as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
