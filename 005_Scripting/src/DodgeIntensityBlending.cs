/*
 * Adapts a RuntimeContentObject to IIntensityBlendMode, with read-only string accessors for its
 * Identifier and DisplayName. No dodge arithmetic is done in this class.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class DodgeIntensityBlending : IIntensityBlendMode
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;


		/// <summary>
		/// Caches both handles by exact identifier string. Each getter then casts the handle's
		/// current Value to String.
		/// </summary>
		public DodgeIntensityBlending(RuntimeContentObject runtimeContentObject)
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
