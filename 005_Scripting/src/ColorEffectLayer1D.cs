/*
 * Gives scripts typed access to a layer stored as a RuntimeContentObject. The constructor looks up
 * seven RuntimeProperty handles by identifier once and keeps them. Every getter and setter then
 * reads or writes the matching handle's Value directly, so the wrapper holds no copy of its own
 * and always shows the underlying object's current state. PropertyAnimations converts between the
 * stored list of content objects and an array of IPropertyKeyframing wrappers, which it builds by
 * reflection from each element's type identifier.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
    public class ColorEffectLayer1D : IColorEffectLayer1D
    {
        /// <summary>
        /// The wrapped object, which is the source of every property handle below.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public ColorEffectLayer1D(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // Each lookup runs once here, so a null argument fails at this first call with a
            // NullReferenceException.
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
        /// Identifier and DisplayName are read-only through this wrapper; no setter is exposed.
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
            // The stored value must be a boxed long, because unboxing a boxed int or a null
            // throws.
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
            // The unboxing rule from Start applies here with bool.
            get { return (bool) _propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                // When no list is stored, the getter returns null rather than an empty array.
                if (_propertyPropertyAnimations.Value == null)
                    return null;

                var rco = (IList<RuntimeContentObject>) _propertyPropertyAnimations.Value;
                if (rco == null)
                    return null;

                // The result keeps the source list's length and positions, and any element that
                // cannot be wrapped stays null at its index. For example, the list [A, null, B],
                // where B's content class is not in ScriptClassesInfo.BaseClasses, yields [wrapper
                // of A, null, null].
                var pkfc = new IPropertyKeyframing[rco.Count];

                for (var i = 0; i < rco.Count; i++)
                {
                    var runtimeContentObject = rco[i];
                    if (runtimeContentObject == null)
                        continue;
                    
                    var scriptClassType = runtimeContentObject.Type;
                    if (!ScriptClassesInfo.BaseClasses.Contains(scriptClassType.ContentClass.Identifier))
                        continue;

                    // The wrapper type name is the type identifier prefixed with the Scripting
                    // namespace, so an identifier Foo resolves to Scripting.Foo. Without an
                    // assembly name, Type.GetType searches only the calling assembly and the core
                    // library, and passing false makes a miss return null instead of throwing.
                    var assemblyReference = "Scripting." + scriptClassType.Identifier;
                    var typeOfObject = Type.GetType(assemblyReference, false);
                    if (typeOfObject == null)
                        continue;

                    // The resolved type needs a constructor that accepts the content object, or
                    // Activator throws. If the new instance is not an IPropertyKeyframing, the as
                    // cast leaves the slot null. Each read creates new wrapper instances.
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
                    // Each wrapper is turned back into its content object, and null entries stay
                    // null, so the length and positions match the given array.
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
