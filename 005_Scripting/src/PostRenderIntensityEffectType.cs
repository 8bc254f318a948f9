/*
 * Adapts a RuntimeContentObject to IPostRenderIntensityEffect and gives read-only string access to
 * its Identifier and DisplayName through property handles found once in the constructor.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class PostRenderIntensityEffectType : IPostRenderIntensityEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;


		public PostRenderIntensityEffectType(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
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
			// Reads the cached property's Value at call time. A null Value casts to null, while a
			// non-string Value throws InvalidCastException.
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
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
