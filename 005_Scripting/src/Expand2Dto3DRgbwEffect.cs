/*
 * Adapts a RuntimeContentObject to ISpan2DTo3DRgbwEffect. Besides read-only Identifier and
 * DisplayName strings, it exposes a nested 2D effect object and a RatioUsages setting. Both of
 * these are readable and writable through property handles cached at construction.
 */
#region

using System;
using Torverex.Content.Model;
using Torverex.Content.Model.PositionMappedEffects;

#endregion

namespace Scripting
{
	public class Expand2Dto3DRgbwEffect : ISpan2DTo3DRgbwEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _property_2DEffect;
		private readonly RuntimeProperty _propertyRatio;


		public Expand2Dto3DRgbwEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// The identifier keeps its leading underscore to match the _2DEffect property. The
			// lookup uses this exact string.
			_property_2DEffect = _runtimeContentObject.FindPropertyByIdentifier("_2DEffect");
			_propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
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
		public RuntimeContentObject _2DEffect
		{
			get
			{
				return (RuntimeContentObject)_property_2DEffect.Value;
			}
			set
			{
				_property_2DEffect.Value = value;
			}
		}
		public RatioUsages Ratio
		{
			get
			{
				// Casts the property's Value to RatioUsages on every read. The setter hands the
				// value back to the same property.
				return (RatioUsages)_propertyRatio.Value;
			}
			set
			{
				_propertyRatio.Value = value;
			}
		}
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
