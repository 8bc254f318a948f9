/*
 * Wraps a RuntimeContentObject as a typed 3D RGBW effect layer for script use. The constructor
 * looks up one RuntimeProperty handle per named property. Every getter and setter then reads or
 * writes through its handle, so the content object is the only store and changes show in every
 * wrapper over it. PropertyAnimations wraps the stored list as IPropertyKeyframing objects on get
 * and unwraps the given array on set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;

namespace Scripting
{
    public class RGBWEffectLayer3D : IRGBWEffectLayer3D
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;

        public RGBWEffectLayer3D(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // The identifier strings bind this class to the content type's property names and must
            // follow any rename.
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
            // Only a boxed long unboxes here; a null or a boxed int throws.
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
            get { return (bool) _propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }

        /// <summary>
        /// Each get creates fresh wrappers in a fresh array, so edits reach the content object only
        /// through the setter.
        /// </summary>
        public IPropertyKeyframing[] PropertyAnimations
        {
            get
            {
                if (_propertyPropertyAnimations.Value == null)
                    return null;

                var runtimeContentObjects =
                    (IList<RuntimeContentObject>) _propertyPropertyAnimations.Value;
                if (runtimeContentObjects == null)
                    return null;

                // Order and length follow the stored list. A slot stays null for a null item, a
                // class not in ScriptClassesInfo.BaseClasses, an unresolved type, or an object
                // that is not an IPropertyKeyframing.
                var items = new IPropertyKeyframing[runtimeContentObjects.Count];
                
                for (int i = 0; i < runtimeContentObjects.Count; i++)
                {
                    RuntimeContentObject item = runtimeContentObjects[i];

                    if (item != null && ScriptClassesInfo.BaseClasses.Contains(item.Type.ContentClass.Identifier))
                    {
                        // This class's namespace is Scripting, so content type X becomes
                        // Scripting.X; throwOnError false returns null for an unknown name.
                        Type type = Type.GetType(typeof(RGBWEffectLayer3D).Namespace + "." + item.Type.Identifier, false);
                        // Activator.CreateInstance needs a public constructor that accepts the
                        // RuntimeContentObject, or it throws.
                        if (type != null)
                            items[i] = Activator.CreateInstance(type, new object[] {item}) as IPropertyKeyframing;
                    }
                }

                return items;
            }
            set
            {
                // Null clears the stored list.
                if (value == null)
                {
                    _propertyPropertyAnimations.Value = null;
                    return;
                }

                // Unwraps each element into a new array of the same length, keeping null slots,
                // including slots the getter could not wrap.
                var items = new RuntimeContentObject[value.Length];

                for (var i = 0; i < items.Length; i++)
                    items[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;

                _propertyPropertyAnimations.Value = items;
            }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
