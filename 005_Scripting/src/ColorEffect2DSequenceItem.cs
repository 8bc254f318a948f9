/*
 * Wraps one runtime content object for a 2D color effect placed in a sequence and exposes its
 * named properties as typed members. The constructor looks up each property handle once by
 * identifier and keeps it. Every accessor then reads or writes that handle's Value on each call,
 * so only the handles are cached here. Scalar getters unbox the stored object, while
 * PropertyAnimations converts between a list of runtime content objects and wrapper instances
 * created by reflection.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
	public class ColorEffect2DSequenceItem : IColorEffect2DSequenceItem
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyEffect;
		private readonly RuntimeProperty _propertyPosition;
		private readonly RuntimeProperty _propertySize;
		private readonly RuntimeProperty _propertyAngle;
		private readonly RuntimeProperty _propertyStart;
		private readonly RuntimeProperty _propertyLength;
		private readonly RuntimeProperty _propertyOffset;
		private readonly RuntimeProperty _propertyIsEnabled;
		private readonly RuntimeProperty _propertyFadeInConfiguration;
		private readonly RuntimeProperty _propertyFadeOutConfiguration;
		private readonly RuntimeProperty _propertyPropertyAnimations;
		
		public ColorEffect2DSequenceItem(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			// Each lookup runs once, and the handles are readonly, so this wrapper stays bound to
			// the same properties for its whole lifetime.
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
			_propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
			_propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
			_propertyAngle = _runtimeContentObject.FindPropertyByIdentifier("Angle");
			_propertyStart = _runtimeContentObject.FindPropertyByIdentifier("Start");
			_propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
			_propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
			_propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
			_propertyFadeInConfiguration = _runtimeContentObject.FindPropertyByIdentifier("FadeInConfiguration");
			_propertyFadeOutConfiguration = _runtimeContentObject.FindPropertyByIdentifier("FadeOutConfiguration");
			_propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		public String Identifier
		{
			get { return (String)_propertyIdentifier.Value; }
		}

		public String DisplayName
		{
			get { return (String)_propertyDisplayName.Value; }
		}

		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value = value; }
		}

		public Vector2D Position
		{
			get { return (Vector2D)_propertyPosition.Value; }
			set { _propertyPosition.Value = value; }
		}

		public Vector2D Size
		{
			get { return (Vector2D)_propertySize.Value; }
			set { _propertySize.Value = value; }
		}

		/// <summary>
		/// Unboxing needs a boxed Double exactly; a boxed Single or Int32 in the property throws
		/// InvalidCastException instead of converting.
		/// </summary>
		public Double Angle
		{
			get { return (Double)_propertyAngle.Value; }
			set { _propertyAngle.Value = (Double)value; }
		}

		/// <summary>
		/// Start, Length and Offset unbox as Int64, so the stored value must be a boxed long, and a
		/// null Value throws on unboxing.
		/// </summary>
		public Int64 Start
		{
			get { return (Int64)_propertyStart.Value; }
			set { _propertyStart.Value = value; }
		}

		public Int64 Length
		{
			get { return (Int64)_propertyLength.Value; }
			set { _propertyLength.Value = value; }
		}

		public Int64 Offset
		{
			get { return (Int64)_propertyOffset.Value; }
			set { _propertyOffset.Value = value; }
		}

		public Boolean IsEnabled
		{
			get { return (Boolean)_propertyIsEnabled.Value; }
			set { _propertyIsEnabled.Value = value; }
		}

		public RuntimeContentObject FadeInConfiguration
		{
			get { return (RuntimeContentObject)_propertyFadeInConfiguration.Value; }
			set { _propertyFadeInConfiguration.Value = value; }
		}

		public RuntimeContentObject FadeOutConfiguration
		{
			get { return (RuntimeContentObject)_propertyFadeOutConfiguration.Value; }
			set { _propertyFadeOutConfiguration.Value = value; }
		}

		/// <summary>
		/// Each get builds a fresh array and fresh wrappers, so editing an element of the returned
		/// array writes nothing back; pass the whole array to the setter to store changes.
		/// </summary>
		public IPropertyKeyframing[] PropertyAnimations
		{
			get
			{
				if (_propertyPropertyAnimations.Value == null) return null;
				var rco = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
				if (rco == null) return null;
				var items = new IPropertyKeyframing[rco.Count];
				for (var i = 0; i < rco.Count; i++)
				{
					var runtimeContentObject = rco[i];
					// A null entry, or one whose content class identifier is not in
					// ScriptClassesInfo.BaseClasses, leaves its slot null, so indices still line
					// up with the source list.
					if (runtimeContentObject == null || !ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
						continue;
					// With the false flag, a type name that does not resolve yields null instead
					// of throwing, and the slot stays null.
					var type = Type.GetType("Scripting." + runtimeContentObject.Type.Identifier, false);
					if (type == null)
						continue;
					// The as cast leaves the slot null when the created object does not implement
					// IPropertyKeyframing.
					items[i] = Activator.CreateInstance(type, runtimeContentObject) as IPropertyKeyframing;
				}
				return items;
			}
			set
			{
				if (value == null)
				{
					_propertyPropertyAnimations.Value = null;
					return;
				}
				// Unwraps each element back to its content object, keeping length and order;
				// setting [a, null] stores [a's object, null].
				var runtimeContentObjects = new RuntimeContentObject[value.Length];
				for (var i = 0; i < runtimeContentObjects.Length; i++)
					runtimeContentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				_propertyPropertyAnimations.Value = runtimeContentObjects;
			}
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
