namespace Scripting
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Torverex.Content.Model;
	using Torverex.Content;
	using System.ComponentModel;
	using Torverex.Scripting.Compatibility;

/// <summary>
/// An intensity render effect composed of multiple intensity render effect layers where the result of a layer is used as a background for the next layer.
/// </summary>
public class Layered2DIntensityEffect : ILayered2DIntensityEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyLayers;
		private readonly RuntimeProperty _propertyBackgroundEffect;
		private readonly RuntimeProperty _propertyIsBackgroundEnabled;
	
		/// <summary>
		/// Handles are resolved once here. Every later read or write goes straight to the wrapped
		/// content object.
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

		/// <summary>
		/// The individual effect layers that the layered effect consists of.
		/// </summary>
		public IIntensityEffectLayer2D[] Layers
		{
			get
			{
				// A missing value returns null, not an empty array. An empty list returns an empty
				// array.
				if (_propertyLayers.Value == null)
					return null;
				var list = (IList<RuntimeContentObject>)_propertyLayers.Value;
				if (list == null)
					return null;
				// The array has one slot per stored layer. A slot stays null when the layer's
				// content class is not in ScriptClassesInfo.BaseClasses or no matching wrapper
				// type is found.
				var returnValues = new IIntensityEffectLayer2D[list.Count];
				for (var i = 0; i < list.Count; i++)
				{
					var currentObject = list[i];
					if (currentObject != null && ScriptClassesInfo.BaseClasses.Contains(currentObject.Type.ContentClass.Identifier))
					{
						// For type identifier "Foo", the name resolved is "Scripting.Foo".
						var typeIdentifier = "Scripting." + currentObject.Type.Identifier;
						var contentObjectType = Type.GetType(typeIdentifier, false);
						if (contentObjectType != null)
							returnValues[i] = Activator.CreateInstance(contentObjectType, new object[] { currentObject }) as IIntensityEffectLayer2D;
					}
				}
				return returnValues;
			}
			set
			{
				if (value == null)
				{
					_propertyLayers.Value = null;
					return;
				}
				// The getter builds a new array on each call, so changing a returned array has no
				// effect until it is assigned back here.
				var array = new RuntimeContentObject[value.Length];
				for (var i = 0; i < array.Length; i++)
				{
					array[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				}
				_propertyLayers.Value = array;
			}
		}

		/// <summary>
		/// The optional main effect to use.
		/// </summary>
		public RuntimeContentObject BackgroundEffect
		{
			get { return (RuntimeContentObject)_propertyBackgroundEffect.Value; }
			set { _propertyBackgroundEffect.Value = value; }
		}

		/// <summary>
		/// Determines the state of the background effect.
		/// </summary>
		public bool IsBackgroundEnabled
		{
			// Unboxing throws if the stored value is null or is not a bool.
			get { return (bool)_propertyIsBackgroundEnabled.Value; }
			set { _propertyIsBackgroundEnabled.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
