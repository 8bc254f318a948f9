/*
 * Wraps a RuntimeContentObject that describes a layer, giving scripts typed members over its raw
 * properties. The constructor finds seven RuntimeProperty handles by identifier and caches them.
 * Each getter then casts its handle's Value, and each setter writes to it, with nothing stored in
 * between. PropertyAnimations uses reflection to build an IPropertyKeyframing wrapper for each
 * stored content object, and it unwraps a given array back into content objects.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
    public class ColorEffectLayer3D : IColorEffectLayer3D
    {
        /// <summary>
        /// The only state besides the cached handles, and the object that every read and write ends
        /// up on.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public ColorEffectLayer3D(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // A null argument throws here, on the first lookup. Handles found here are reused for
            // the wrapper's lifetime.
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
        /// Exposed as read-only here, like DisplayName.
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
            // A boxed long is required, because any other boxed type or a null makes the unboxing
            // throw.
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
            // Unboxes to bool under the same rule as the long members.
            get { return (bool) _propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                // Returns null when nothing is stored, not an empty array.
                if (_propertyPropertyAnimations.Value == null)
                    return null;

                var rco = (IList<RuntimeContentObject>) _propertyPropertyAnimations.Value;
                if (rco == null)
                    return null;

                // Indices are preserved. A stored list [A, B], where no Scripting type matches B's
                // identifier, gives [wrapper of A, null].
                var pkfc = new IPropertyKeyframing[rco.Count];

                for (var i = 0; i < rco.Count; i++)
                {
                    var runtimeContentObject = rco[i];
                    if (runtimeContentObject == null)
                        continue;
                    
                    var scriptClassType = runtimeContentObject.Type;
                    // Only elements whose content class identifier is in
                    // ScriptClassesInfo.BaseClasses get wrapped, and others leave a null slot.
                    if (!ScriptClassesInfo.BaseClasses.Contains(scriptClassType.ContentClass.Identifier))
                        continue;

                    // The type identifier is prefixed with "Scripting.", so Bar looks up
                    // Scripting.Bar. Type.GetType with false returns null on a miss, and without
                    // an assembly name it searches only the calling assembly and the core library.
                    var assemblyReference = "Scripting." + scriptClassType.Identifier;
                    var typeOfObject = Type.GetType(assemblyReference, false);
                    if (typeOfObject == null)
                        continue;

                    // The resolved type must have a constructor that takes the content object, or
                    // Activator throws. A non-IPropertyKeyframing instance becomes null through
                    // the as cast. New wrapper objects are created on every read.
                    var t = Activator.CreateInstance(typeOfObject, runtimeContentObject) as IPropertyKeyframing;
                    pkfc[i] = t;
                }

                return pkfc;
            }
            set
            {
                // Assigning null clears the stored list.
                if (value == null)
                {
                    _propertyPropertyAnimations.Value = null;
                    return;
                }

                var runtimeContentObjects =
                    new RuntimeContentObject[value.Length];

                for (var i = 0; i < runtimeContentObjects.Length; i++)
                {
                    // Null wrappers map to null content objects, so the length and positions carry
                    // over unchanged.
                    runtimeContentObjects[i] = value[i] != null
                        ? value[i].GetRuntimeContentObject()
                        : null;
                }

                _propertyPropertyAnimations.Value = runtimeContentObjects;
            }
        }

        /// <summary>
        /// Returns the wrapped object itself, the same one the RuntimeContentObject property
        /// returns.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
