/*
 * Exposes a runtime content object as a layered 2D intensity effect by resolving its named
 * properties once in the constructor and reading or writing their values through typed properties.
 * The Layers accessor converts between the stored list of content objects and layer wrappers,
 * which it builds by reflection from each layer's type identifier.
 */
using System;
using System.Collections.Generic;

using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
	public class Layered2DIntensityEffect : ILayered2DIntensityEffect
	{
		#region Private Fields...
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyLayers;
		private readonly RuntimeProperty _propertyBackgroundEffect;
		private readonly RuntimeProperty _propertyIsBackgroundEnabled;
		#endregion

		/// <summary>
		/// Each property is looked up once here, so later reads and writes go straight to the
		/// cached RuntimeProperty instances.
		/// </summary>
		public Layered2DIntensityEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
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
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}

		public IIntensityEffectLayer2D[] Layers
		{
			get
			{
				if (_propertyLayers.Value == null)
					return null;

				IList<RuntimeContentObject> layerObjects = _propertyLayers.Value as IList<RuntimeContentObject>;
				if (layerObjects == null)
					return null;

				// The array keeps the list's length and order. An entry stays null when the
				// layer's content class is not in ScriptClassesInfo.BaseClasses, when Type.GetType
				// finds no matching type (it returns null rather than throwing), or when the
				// created object is not an IIntensityEffectLayer2D.
				IIntensityEffectLayer2D[] layers = new IIntensityEffectLayer2D[layerObjects.Count];
				for (int index = 0; index < layerObjects.Count; index++)
				{
					RuntimeContentObject layerObject = layerObjects[index];
					if (ScriptClassesInfo.BaseClasses.Contains(layerObject.Type.ContentClass.Identifier))
					{
						Type layerType = Type.GetType("Torverex.Content.Model." + layerObject.Type.Identifier, false);
						if (layerType != null)
							layers[index] = Activator.CreateInstance(layerType, new object[] { layerObject }) as IIntensityEffectLayer2D;
					}
				}
				return layers;
			}
			set
			{
				if (value == null)
				{
					_propertyLayers.Value = null;
					return;
				}

				// Null wrappers are stored as null content objects. For example, a three-element
				// array with a null middle entry is written with null at index 1.
				RuntimeContentObject[] layerObjects = new RuntimeContentObject[value.Length];
				for (int index = 0; index < layerObjects.Length; index++)
					layerObjects[index] = value[index] != null ? value[index].GetRuntimeContentObject() : null;
				_propertyLayers.Value = layerObjects;
			}
		}

		public RuntimeContentObject BackgroundEffect
		{
			get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
			set { _propertyBackgroundEffect.Value = value; }
		}

		public bool IsBackgroundEnabled
		{
			// The cast unboxes the value, so it throws if the stored value is null or not a bool.
			get { return (bool)_propertyIsBackgroundEnabled.Value; }
			set { _propertyIsBackgroundEnabled.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
