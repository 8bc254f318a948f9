/*
 * Adapts a RuntimeContentObject to IColorAndIntensityAsRgbw3DEffect. It exposes Identifier and
 * DisplayName as read-only strings, and two nested content objects, IntensityEffect and
 * ColorEffect, as read-write references. All four handles are found once at construction, and each
 * accessor then reads or writes through them.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class ColorAndIntensityAsRgbw3DEffect : IColorAndIntensityAsRgbw3DEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyIntensityEffect;
		private readonly RuntimeProperty _propertyColorEffect;


		/// <summary>
		/// The lookup is by exact identifier string. A C# property renamed without changing its
		/// string keeps reading the old identifier.
		/// </summary>
		public ColorAndIntensityAsRgbw3DEffect(RuntimeContentObject runtimeContentObject)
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
			// Assigns through the cached handle, so the wrapped content object holds the new
			// ColorEffect. GetRuntimeContentObject returns that same object.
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
