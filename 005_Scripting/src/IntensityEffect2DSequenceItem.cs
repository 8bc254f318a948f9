/*
 * Wraps a RuntimeContentObject for a 2D intensity effect item in a sequence, giving scripts typed
 * access to its properties. The constructor fetches every property handle by name once. The
 * accessors cast each handle's Value to Vector2D, double, long, bool or RuntimeContentObject on
 * read, and store the given value on write. PropertyAnimations maps the stored list of child
 * content objects to keyframing wrappers created by reflection. Writing it maps wrappers back to
 * content objects in the same order.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Scripting;

namespace Scripting {
	
	/// <summary>
	/// No property values are cached here; each read reflects the value currently held by the
	/// property handle.
	/// </summary>
	public class IntensityEffect2DSequenceItem : IIntensityEffect2DSequenceItem {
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
		
		/// <summary>
		/// Handles are resolved here once rather than on each access. An identifier string that
		/// does not match the content type's property name affects every later use of that handle.
		/// </summary>
		public IntensityEffect2DSequenceItem(RuntimeContentObject runtimeContentObject) {
			_runtimeContentObject = runtimeContentObject;
			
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

		public RuntimeContentObject RuntimeContentObject {
			get { return _runtimeContentObject; }
		}
		
		/// <summary>
		/// Only a getter exists for Identifier and DisplayName, so this wrapper gives scripts no
		/// way to rename the item.
		/// </summary>
		public string Identifier {
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName {
			get { return (string)_propertyDisplayName.Value; }
		}

		public RuntimeContentObject Effect {
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value = value; }
		}

		public Vector2D Position {
			get { return (Vector2D)_propertyPosition.Value; }
			set { _propertyPosition.Value = value; }
		}

		public Vector2D Size {
			get { return (Vector2D)_propertySize.Value; }
			set { _propertySize.Value = value; }
		}

		/// <summary>
		/// The getter unboxes, so the stored value must be a boxed double exactly; a boxed float or
		/// int throws InvalidCastException. Start, Length, Offset and IsEnabled follow the same
		/// rule for long and bool.
		/// </summary>
		public double Angle {
			get { return (double)_propertyAngle.Value; }
			set { _propertyAngle.Value = (double)value; }
		}

		public long Start {
			get { return (long)_propertyStart.Value; }
			set { _propertyStart.Value = (long)value; }
		}

		public long Length {
			get { return (long)_propertyLength.Value; }
			set { _propertyLength.Value = (long)value; }
		}

		public long Offset {
			get { return (long)_propertyOffset.Value; }
			set { _propertyOffset.Value = (long)value; }
		}

		public bool IsEnabled {
			get { return (bool)_propertyIsEnabled.Value; }
			set { _propertyIsEnabled.Value = (bool)value; }
		}

		public RuntimeContentObject FadeInConfiguration {
			get { return (RuntimeContentObject)_propertyFadeInConfiguration.Value; }
			set { _propertyFadeInConfiguration.Value = value; }
		}

		public RuntimeContentObject FadeOutConfiguration {
			get { return (RuntimeContentObject)_propertyFadeOutConfiguration.Value; }
			set { _propertyFadeOutConfiguration.Value = value; }
		}

		public IPropertyKeyframing[] PropertyAnimations {
			get {
				// With no stored list the getter returns null rather than an empty array.
				if(_propertyPropertyAnimations.Value == null) {
					return null;
				}
				
				var list = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
				
				if(list == null) {
					return null;
				}
				
				// The array is sized to the stored list, and index i always mirrors list index i.
				// Items that are not wrapped leave null holes instead of shifting later entries.
				var result = new IPropertyKeyframing[list.Count];
				
				for(var i = 0; i < list.Count; i++) {
					var item = list[i];
					// A null item, or one whose content class identifier is missing from
					// ScriptClassesInfo.BaseClasses, is skipped and its slot stays null.
					if (item != null && ScriptClassesInfo.BaseClasses.Contains(item.Type.ContentClass.Identifier)) {
						// For an item type identifier Abc, the lookup name becomes Scripting.Abc.
						var itemTypeFullName = "Scripting." + item.Type.Identifier;
						// The false argument returns null for an unknown name instead of throwing.
						// Without an assembly name, only the calling assembly and mscorlib are
						// searched.
						var itemType = Type.GetType(itemTypeFullName, false);
						
						if(itemType != null) {
							// The created type must have a public constructor taking the content
							// object, or Activator throws MissingMethodException. If the created
							// object is not an IPropertyKeyframing, the as cast stores null.
							result[i] = Activator.CreateInstance(itemType, new object[] { item }) as IPropertyKeyframing;
						}
					}
				}
				
				return result;
			}

			// A null array clears the property. Otherwise a new array is stored holding each
			// wrapper's underlying content object at the same index.
			set {
				if(value == null) {
					_propertyPropertyAnimations.Value = null;
					return;
				}

				var list = new RuntimeContentObject[value.Length];
				for(var i = 0; i < list.Length; i++) {
					// Null wrappers are kept as null entries so indices stay aligned with the
					// getter.
					list[i] = null != value[i] ? value[i].GetRuntimeContentObject() : null;
				}
				
				_propertyPropertyAnimations.Value = list;
			}
		}

		/// <summary>
		/// Gives back the wrapped object, identical to the RuntimeContentObject property. This is
		/// the unwrapping call that the PropertyAnimations setter makes on its elements.
		/// </summary>
		public RuntimeContentObject GetRuntimeContentObject() {
			return _runtimeContentObject;
		}
	}
}
