/*
 * Wraps a RuntimeContentObject as a layered 1D intensity effect for scripts: an ordered set of
 * layers plus a background effect that can be switched on or off. Each RuntimeProperty handle is
 * looked up by name once in the constructor. Every accessor then reads or writes through its
 * handle, so the content object alone holds the data. Layers converts between the stored object
 * list and IIntensityEffectLayer1D wrappers in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;

namespace Scripting
{
    public class Layered1DIntensityEffect : ILayered1DIntensityEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLayers;
        private readonly RuntimeProperty _propertyBackgroundEffect;
        private readonly RuntimeProperty _propertyIsBackgroundEnabled;

        public Layered1DIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // The identifier strings must match the content type's property names exactly.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLayers = _runtimeContentObject.FindPropertyByIdentifier("Layers");
            _propertyBackgroundEffect = _runtimeContentObject.FindPropertyByIdentifier("BackgroundEffect");
            _propertyIsBackgroundEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsBackgroundEnabled");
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

        /// <summary>
        /// Every get creates a new array and new layer wrappers; editing the array stores nothing
        /// until it is passed back to the setter.
        /// </summary>
        public IIntensityEffectLayer1D[] Layers
        {
            get
            {
                if (_propertyLayers.Value == null)
                    return null;

                var runtimeContentObjects =
                    (IList<RuntimeContentObject>) _propertyLayers.Value;
                if (runtimeContentObjects == null)
                    return null;

                // Length and order follow the stored list. A slot stays null for a null item, for
                // an item whose content class is not in ScriptClassesInfo.BaseClasses, for a type
                // name that does not resolve, or for an object that is not an
                // IIntensityEffectLayer1D.
                var items = new IIntensityEffectLayer1D[runtimeContentObjects.Count];
                
                for (int i = 0; i < runtimeContentObjects.Count; i++)
                {
                    RuntimeContentObject item = runtimeContentObjects[i];

                    if (item != null && ScriptClassesInfo.BaseClasses.Contains(item.Type.ContentClass.Identifier))
                    {
                        // Content type X resolves to Scripting.X; throwOnError false makes an
                        // unknown name return null rather than throw, and the type needs a public
                        // constructor taking the item.
                        Type type = Type.GetType("Scripting." + item.Type.Identifier, false);
                        if (type != null)
                            items[i] = Activator.CreateInstance(type, new object[] {item}) as IIntensityEffectLayer1D;
                    }
                }

                return items;
            }
            set
            {
                // Null clears the stored list rather than leaving an empty one.
                if (value == null)
                {
                    _propertyLayers.Value = null;
                    return;
                }

                // Unwraps each layer through GetRuntimeContentObject into a new array of the same
                // length, keeping null slots; an array implements IList<RuntimeContentObject>, so
                // the getter can read it back.
                var items = new RuntimeContentObject[value.Length];

                for (var i = 0; i < items.Length; i++)
                    items[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;

                _propertyLayers.Value = items;
            }
        }

        public RuntimeContentObject BackgroundEffect
        {
            get { return (RuntimeContentObject) _propertyBackgroundEffect.Value; }
            set { _propertyBackgroundEffect.Value = value; }
        }

        public bool IsBackgroundEnabled
        {
            // Unboxing needs a stored boxed bool; a null value throws.
            get { return (bool) _propertyIsBackgroundEnabled.Value; }
            set { _propertyIsBackgroundEnabled.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
