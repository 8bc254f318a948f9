/*
 * Adapts a RuntimeContentObject to ISolidRGBW3DEffect. It exposes read-only Identifier and
 * DisplayName strings and a read-write RgbwColor named Value. All three property handles are
 * looked up once when the wrapper is constructed and reused by every accessor.
 */
#region

using System;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

#endregion

namespace Scripting
{
	public class SolidRGBW3DEffect : ISolidRGBW3DEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyValue;


		public SolidRGBW3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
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
		/// <summary>
		/// This Value is the wrapper's colour property, distinct from the RuntimeProperty.Value it
		/// reads and writes. Each read casts the stored value to RgbwColor, and each write assigns
		/// it back to the same property.
		/// </summary>
		public RgbwColor Value
		{
			get
			{
				return (RgbwColor)_propertyValue.Value;
			}
			set
			{
				_propertyValue.Value = value;
			}
		}
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
