/*
 * Presents a runtime content object as an RGBW layer holding an effect reference, a start, a
 * length, an enabled flag and a list of property animations. Each accessor reads or writes the
 * matching named property through a handle the constructor finds once. PropertyAnimations turns
 * stored content objects into keyframing wrappers by reflection on read and unwraps them on write,
 * keeping index positions.
 */
namespace Scripting
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Torverex.Content.Model;
	using Torverex.Content;
	using Torverex.Scripting.Compatibility;

public class RGBWEffectLayer3D : IRGBWEffectLayer3D
	{
		/// <summary>
		/// The single store behind every member, returned unchanged by GetRuntimeContentObject.
		/// </summary>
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
			// All seven property handles are looked up by identifier here and reused by the
			// accessors.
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
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}

		public RuntimeContentObject Effect
		{
			// The effect is passed through as a raw content object, with no wrapper built around
			// it.
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value = value; }
		}

		public long Start
		{
			// Unboxing needs a stored long exactly; a boxed int or null would throw here.
			get { return (long)_propertyStart.Value; }
			set { _propertyStart.Value = value; }
		}

		public long Length
		{
			// Like Start, the stored value must be a boxed long.
			get { return (long)_propertyLength.Value; }
			set { _propertyLength.Value = value; }
		}

		public bool IsEnabled
		{
			// The stored value must be a boxed bool.
			get { return (bool)_propertyIsEnabled.Value; }
			set { _propertyIsEnabled.Value = value; }
		}

		public IPropertyKeyframing[] PropertyAnimations
		{
			get
			{
				if (_propertyPropertyAnimations.Value == null)
					return null;
				// The stored list must hold content objects for this cast to succeed.
				var list = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
				if (list == null)
					return null;
				// The result matches the stored count; three stored animations with a null second
				// entry give length three with null at index one.
				var returnValues = new IPropertyKeyframing[list.Count];
				for (var i = 0; i < list.Count; i++)
				{
					var currentObject = list[i];
					// Null entries are skipped before their type is read, and only content classes
					// in the base class set get a wrapper.
					if (currentObject != null && ScriptClassesInfo.BaseClasses.Contains(currentObject.Type.ContentClass.Identifier))
					{
						var typeIdentifier = "Scripting." + currentObject.Type.Identifier;
						// Passing false makes an unresolved name return null instead of throwing.
						// For type identifier "Foo", the name looked up is "Scripting.Foo".
						var contentObjectType = Type.GetType(typeIdentifier, false);
						// A found type is built through its constructor taking the content object,
						// and the as cast leaves the slot null if it is not a keyframing wrapper.
						if (contentObjectType != null)
							returnValues[i] = Activator.CreateInstance(contentObjectType, new object[] { currentObject }) as IPropertyKeyframing;
					}
				}
				// Every read creates a new array and new wrappers, so changes to the returned
				// array are only kept once it is assigned back.
				return returnValues;
			}
			set
			{
				if (value == null)
				{
					// Assigning null clears the stored list rather than storing an empty one.
					_propertyPropertyAnimations.Value = null;
					return;
				}
				var array = new RuntimeContentObject[value.Length];
				for (var i = 0; i < array.Length; i++)
				{
					// Each wrapper is unwrapped at the same index, and null entries stay null.
					array[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				}
				_propertyPropertyAnimations.Value = array;
			}
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
