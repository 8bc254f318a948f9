/*
 * Adapts a RuntimeContentObject to IColorAndIntensityAsRgbw2DEffect. It exposes Identifier and
 * DisplayName as read-only strings, and two nested content objects, IntensityEffect and
 * ColorEffect, as read-write references. All four property handles are resolved in the
 * constructor, and every accessor goes through them to the wrapped object.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class ColorAndIntensityAsRgbw2DEffect : IColorAndIntensityAsRgbw2DEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyIntensityEffect;
		private readonly RuntimeProperty _propertyColorEffect;


		/// <summary>
		/// These strings must match the property identifiers on the content object. Renaming a C#
		/// property here does not change which property is looked up.
		/// </summary>
		public ColorAndIntensityAsRgbw2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyIntensityEffect = _runtimeContentObject.FindPropertyByIdentifier("IntensityEffect");
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
		}


		public RuntimeContentObject RuntimeContentObject
		{
			get
			{
				return _runtimeContentObject;
			}
		}


		public String Identifier
		{
			get
			{
				return (String)_propertyIdentifier.Value;
			}
		}
		public String DisplayName
		{
			get
			{
				return (String)_propertyDisplayName.Value;
			}
		}
		public RuntimeContentObject IntensityEffect
		{
			get
			{
				return (RuntimeContentObject)_propertyIntensityEffect.Value;
			}
			// Writes straight to the RuntimeProperty, so the next get returns whatever that
			// property then holds. The value is not stored in a field of this class.
			set
			{
				_propertyIntensityEffect.Value = value;
			}
		}
		public RuntimeContentObject ColorEffect
		{
			get
			{
				return (RuntimeContentObject)_propertyColorEffect.Value;
			}
			set
			{
				_propertyColorEffect.Value = value;
			}
		}
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
