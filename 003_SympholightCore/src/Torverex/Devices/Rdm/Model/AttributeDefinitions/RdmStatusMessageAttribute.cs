using System;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Rdm.Structs;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// A status message a found device reported (STATUS_MESSAGES), kept in the device's status
	/// message element; a message reported again counts one more occurrence.
	/// </summary>
	public sealed class RdmStatusMessageAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmStatusMessageAttribute(string identifier, RdmStatusMessage statusMessage, SympholightRdmManager rdmManager)
			: base(identifier)
		{
			_rdmManager = rdmManager;
			Value = new RdmStatusMessageWrapper(statusMessage);
		}

		public RdmRunTimeModel RdmRunTimeModel => _rdmManager.ModelManager.RunTimeModel;

		public RdmStatusMessageWrapper Value { get; }

		/// <summary>When the device reported the message last.</summary>
		public DateTime LastChange { get; private set; }

		public override object GetValue()
		{
			return Value;
		}

		/// <summary>
		/// Asks the device for its queued advisories, warnings and errors and adds each to the
		/// device's status message element.
		/// </summary>
		internal static void Read(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var fixture = device.Id.ToFixtureIdentifier();
			if (fixture == null)
				return;

			var answer = rdmManager.Get(fixture.Value, RdmParameterId.StatusMessages, new[] { (byte) RdmStatusMessageType.ESTA_SD_ADVISORY });
			if (answer == null || answer.Length < 9)
				return;

			var model = rdmManager.ModelManager.RunTimeModel;
			var identifier = RdmElement.GetIdentifier(RdmParameterId.StatusMessages);
			var isNewElement = device.GetElement(identifier) == null;
			var element = device.GetOrAddElement(identifier);
			for (var i = 0; i + 9 <= answer.Length; i += 9)
			{
				var statusType = (RdmStatusMessageType) answer[i + 2];
				if (statusType != RdmStatusMessageType.ESTA_SD_ADVISORY && statusType != RdmStatusMessageType.ESTA_SD_WARNING && statusType != RdmStatusMessageType.ESTA_SD_ERROR)
					continue;

				var message = new RdmStatusMessage((ushort) (answer[i] << 8 | answer[i + 1]), statusType, (ushort) (answer[i + 3] << 8 | answer[i + 4]),
					(short) (answer[i + 5] << 8 | answer[i + 6]), (short) (answer[i + 7] << 8 | answer[i + 8]));
				var messageIdentifier = $"{message.SubDevice}/{(byte) message.StatusType}/{message.MessageId}/{message.Data1}/{message.Data2}";
				var attribute = element.GetAttribute(messageIdentifier) as RdmStatusMessageAttribute;
				var eventType = RdmModelEventType.Changed;
				if (attribute == null)
				{
					attribute = new RdmStatusMessageAttribute(messageIdentifier, message, rdmManager);
					element.SetAttribute(attribute);
					eventType = RdmModelEventType.Added;
				}

				attribute.Value.Occurrences++;
				attribute.LastChange = DateTime.Now;
				model.NotifyAttributeChanged(attribute, eventType);
			}

			model.NotifyElementChanged(element, isNewElement ? RdmModelEventType.Added : RdmModelEventType.Changed);
			device.NotifyStatusChanged();
		}
	}
}
