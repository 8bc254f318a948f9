/*
 * Wraps a layer's RuntimeContentObject so scripts see typed properties instead of raw values.
 * Seven RuntimeProperty handles are looked up by identifier in the constructor and cached.
 * Accessors then read and write those handles' Value directly, so the content object stays the
 * only store of state. PropertyAnimations converts the stored content-object list to
 * IPropertyKeyframing wrappers through reflection on read, and it converts an assigned wrapper
 * array back to content objects on write.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
    public class RGBWEffectLayer2D : IRGBWEffectLayer2D
    {
        /// <summary>
        /// All handles come from this object, and every read and write ends up on it.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public RGBWEffectLayer2D(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // The lookups happen once, and a null argument throws at this call.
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
        /// Read-only through this wrapper, together with DisplayName.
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
            // Unboxing demands a boxed long, so a boxed int or a null throws here.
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
            // A boxed bool is required for the same reason.
            get { return (bool) _propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                // Returns null when nothing is stored, which is distinct from an empty array.
                if (_propertyPropertyAnimations.Value == null)
                    return null;

                var rco = (IList<RuntimeContentObject>) _propertyPropertyAnimations.Value;
                if (rco == null)
                    return null;

                // Output length and indices follow the stored list. A stored [A, B], where B's
                // identifier has no Scripting type, yields [wrapper of A, null].
                var pkfc = new IPropertyKeyframing[rco.Count];

                for (var i = 0; i < rco.Count; i++)
                {
                    var runtimeContentObject = rco[i];
                    if (runtimeContentObject == null)
                        continue;
                    
                    var scriptClassType = runtimeContentObject.Type;
                    // Elements whose content class identifier is not in
                    // ScriptClassesInfo.BaseClasses are left as null.
                    if (!ScriptClassesInfo.BaseClasses.Contains(scriptClassType.ContentClass.Identifier))
                        continue;

                    // The name is "Scripting." plus the type identifier. With false and no
                    // assembly name, Type.GetType returns null if the type is not in the calling
                    // assembly or the core library.
                    var assemblyReference = "Scripting." + scriptClassType.Identifier;
                    var typeOfObject = Type.GetType(assemblyReference, false);
                    if (typeOfObject == null)
                        continue;

                    // Activator throws if no constructor takes the content object. The as cast
                    // yields null for types that are not an IPropertyKeyframing. Fresh wrappers
                    // are built on each read.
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
                    // Nulls pass through and other wrappers are unwrapped, so the stored array
                    // lines up with the input index by index.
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
