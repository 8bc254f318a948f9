/*
 * Wraps a runtime content object for a layered three-dimensional RGBW effect. Its named properties
 * are resolved once when the wrapper is built, and accessors use RuntimeProperty.Value directly.
 * Layers turns the stored list of runtime content objects into IRGBWEffectLayer3D wrappers, built
 * anew by reflection on each get. It turns them back into content objects on set. Because the
 * getter returns a new array each time, edits to it persist only when the array is assigned back.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
    /// <summary>
    /// RGBW-based layered three-dimensional effect.
    /// </summary>
    public class Layered3DRgbwEffect : ILayered3DRgbwEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        private readonly RuntimeProperty _propertyLayers;

        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered3DRgbwEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier(@"Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier(@"DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier(@"Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier(@"BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier(@"IsBackgroundEnabled");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return ((string) (_propertyIdentifier.Value)); }
        }

        public string DisplayName
        {
            get { return ((string) (_propertyDisplayName.Value)); }
        }

        public IRGBWEffectLayer3D[] Layers
        {
            get
            {
#pragma warning disable 168
#pragma warning disable 219
                // No stored list means the getter returns null, not an empty array.
                if (_propertyLayers.Value == null) return null;
                IList<RuntimeContentObject> roArray = (IList<RuntimeContentObject>) (_propertyLayers.Value);
                if (roArray == null) return null;
                // The result has one slot per stored object in the same order, and unmatched slots
                // remain null. For example, four stored layers where the third's content class is
                // not in ScriptClassesInfo.BaseClasses give length 4 with index 2 null.
                IRGBWEffectLayer3D[] array = new IRGBWEffectLayer3D[roArray.Count];
                for (int i = 0; i < roArray.Count; i++)
                {
                    RuntimeContentObject roEffect = roArray[i];
                    if (!ScriptClassesInfo.BaseClasses.Contains(roEffect.Type.ContentClass.Identifier))
                        continue;
                    // The full type name is the namespace prefix plus the object's type
                    // identifier. Passing false lets Type.GetType return null for an unknown type
                    // instead of throwing.
                    string torverexWrapperContentTypeFullName = @"Torverex.Content.Model." + roEffect.Type.Identifier;
                    Type t = Type.GetType(torverexWrapperContentTypeFullName, false);
                    // Activator requires a constructor that accepts the runtime content object.
                    // The as cast leaves null if the instance is not an IRGBWEffectLayer3D.
                    if (t != null)
                        array[i] = Activator.CreateInstance(t, roEffect) as IRGBWEffectLayer3D;
                }
                return array;
#pragma warning restore 219
#pragma warning restore 168
            }

            set
            {
                // Setting null clears the stored layers rather than storing an empty list.
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }

                RuntimeContentObject[] wrappers = new RuntimeContentObject[value.Length];
                for (int i = 0; i < wrappers.Length; ++i)
                {
                    // Each layer is unwrapped to its runtime content object, and null layers are
                    // stored as null at the same index.
                    wrappers[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
                }
                _propertyLayers.Value = wrappers;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return ((RuntimeContentObject) (_propertyBackgroundEffect.Value)); }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            // Only a boxed bool unboxes here; a null stored value throws NullReferenceException.
            get { return ((bool) (_propertyIsBackgroundEnabled.Value)); }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
