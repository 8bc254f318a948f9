using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// A property of a DALI device changed in the line engine (a value read from the device, or
	/// an event it sent). The property ID of an input instance carries the instance's prefix
	/// (see Torverex.Dali.DaliDevicePropertyIds); BasePropertyId is the ID without it.
	/// </summary>
	public sealed class DaliDevicePropertyEventArgs : System.EventArgs
	{
		public enum PropertyEventType
		{
			/// <summary>
			/// The current value, reported on every read.
			/// </summary>
			Value,

			/// <summary>
			/// The value differs from the one reported before.
			/// </summary>
			EventOnChange,

			/// <summary>
			/// The device answered something that is not valid for the property.
			/// </summary>
			InvalidInput
		}

		public enum PropertyValueType
		{
			None,
			Bool,
			Byte,
			Uint16,
			Uint32,
			UInt = Uint32,
			UInt64,
			Int32,
			Double,
			String,
			Guid
		}

		private const string InstancePrefix = "Inp";

		public DaliDevicePropertyEventArgs(PropertyEventType eventType, Guid lineEngineId, Guid deviceId, DaliProtocolType protocolType, byte shortAddress,
			byte instanceNo, string propertyId, PropertyValueType valueType, object value)
		{
			EventType = eventType;
			LineEngineId = lineEngineId;
			DeviceId = deviceId;
			ProtocolType = protocolType;
			ShortAddress = shortAddress;
			InstanceNo = instanceNo;
			PropertyId = propertyId;
			ValueType = valueType;
			Value = value;
		}

		public PropertyEventType EventType { get; }

		public Guid LineEngineId { get; }

		/// <summary>
		/// The system device the DALI device is assigned to; Guid.Empty if none.
		/// </summary>
		public Guid DeviceId { get; }

		public DaliProtocolType ProtocolType { get; }

		public byte ShortAddress { get; }

		/// <summary>
		/// The instance of an input device; 255 for the device as a whole.
		/// </summary>
		public byte InstanceNo { get; }

		public string PropertyId { get; }

		/// <summary>
		/// The property ID without the prefix of an input instance ("Inp3.EventFilter" gives
		/// "EventFilter").
		/// </summary>
		public string BasePropertyId
		{
			get
			{
				if (PropertyId == null || !PropertyId.StartsWith(InstancePrefix, StringComparison.Ordinal))
					return PropertyId;

				var dot = PropertyId.IndexOf('.');
				return dot < 0 ? PropertyId : PropertyId.Substring(dot + 1);
			}
		}

		public PropertyValueType ValueType { get; }

		public object Value { get; }
	}
}
