/*
 * Lets scripts work with a layer's RuntimeContentObject through typed members. The constructor
 * resolves seven RuntimeProperty handles by identifier once. Every later read or write goes to a
 * handle's Value, so no value is held in the wrapper itself. PropertyAnimations maps the stored
 * list of content objects to IPropertyKeyframing wrappers created by reflection, and it maps an
 * assigned wrapper array back to content objects.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
    public class RGBWEffectLayer1D : IRGBWEffectLayer1D
    {
        /// <summary>
        /// The content object behind this wrapper, which is also what GetRuntimeContentObject
        /// returns.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public RGBWEffectLayer1D(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // Handles are resolved once and reused. A null argument throws on this first lookup.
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
        /// Read-only here, as is DisplayName.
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
            // The value must be stored as a boxed long, since a boxed int or a null makes the
            // unboxing throw.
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
            // Same unboxing rule, with bool.
            get { return (bool) _propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                // A stored null gives back null, never an empty array.
                if (_propertyPropertyAnimations.Value == null)
                    return null;

                var rco = (IList<RuntimeContentObject>) _propertyPropertyAnimations.Value;
                if (rco == null)
                    return null;

                // Indices line up with the stored list. Elements that cannot be wrapped leave null
                // in their slot, so callers must check every entry.
                var pkfc = new IPropertyKeyframing[rco.Count];

                for (var i = 0; i < rco.Count; i++)
                {
                    var runtimeContentObject = rco[i];
                    if (runtimeContentObject == null)
                        continue;
                    
                    var scriptClassType = runtimeContentObject.Type;
                    // Wrapping is limited to content classes whose identifier is in
                    // ScriptClassesInfo.BaseClasses.
                    if (!ScriptClassesInfo.BaseClasses.Contains(scriptClassType.ContentClass.Identifier))
                        continue;

                    // The type identifier Foo becomes the type name Scripting.Foo. Passing false
                    // makes Type.GetType return null instead of throwing, and without an assembly
                    // name only the calling assembly and the core library are searched.
                    var assemblyReference = "Scripting." + scriptClassType.Identifier;
                    var typeOfObject = Type.GetType(assemblyReference, false);
                    if (typeOfObject == null)
                        continue;

                    // The type must have a constructor that takes the content object, or Activator
                    // throws. An instance that is not an IPropertyKeyframing turns into null
                    // through the as cast. Every read produces new wrappers.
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
                    // Converts each wrapper back to its content object and keeps nulls, preserving
                    // the length and order.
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
