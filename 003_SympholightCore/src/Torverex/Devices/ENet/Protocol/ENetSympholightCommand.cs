using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Base of the Sympholight remote-control messages: the sender's session, the addressed
	/// instance, and the four access tokens that sign the command (the hash over challenge,
	/// session, instance and password hash).
	/// </summary>
	public abstract class ENetSympholightCommand : ENet2Message
	{
		protected ENetSympholightCommand(MessageLayer2Sympholight layer2)
		{
			MessageLayer1 = MessageLayer1ENet.Sympholight;
			Layer2        = (ushort) layer2;
		}

		/// <summary>
		/// An empty message of the given kind, to be read from a datagram; null for a kind this
		/// side does not know.
		/// </summary>
		internal static ENet2Message Create(MessageLayer2Sympholight layer2)
		{
			switch (layer2)
			{
				case MessageLayer2Sympholight.SympholightChallengeRequest: return new ENetSympholightChallengeRequest();
				case MessageLayer2Sympholight.SympholightRestartCommand: return new ENetSympholightRestartCommand();
				case MessageLayer2Sympholight.SympholightTriggerUpdateCommand: return new ENetSympholightTriggerUpdateCommand();
				case MessageLayer2Sympholight.SympholightResetToDefaultsCommand: return new ENetSympholightResetToDefaultsCommand();
				case MessageLayer2Sympholight.SympholightMuteCommand: return new ENetSympholightMuteCommand();
				case MessageLayer2Sympholight.SympholightUnloadShowCommand: return new ENetSympholightUnloadShowCommand();
				case MessageLayer2Sympholight.SympholightSetConfigurationCommand: return new ENetSympholightSetConfiguration();
				case MessageLayer2Sympholight.SympholightSetNameCommand: return new ENetSympholightSetName();
				case MessageLayer2Sympholight.SympholightSetNetworkCommand: return new ENetSympholightSetNetwork();
				case MessageLayer2Sympholight.SympholightShareLicenseRequest: return new ENetSympholightShareLicenseRequest();
				case MessageLayer2Sympholight.SympholightShareLicenseRefresh: return new ENetSympholightShareLicenseRefresh();
				case MessageLayer2Sympholight.SympholightShareLicenseRelease: return new ENetSympholightShareLicenseRelease();
				case MessageLayer2Sympholight.SympholightShareLicenseResponse: return new ENetSympholightShareLicenseResponse();
				case MessageLayer2Sympholight.SympholightShareLicenseRefreshResponse: return new ENetSympholightShareLicenseRefreshResponse();
				case MessageLayer2Sympholight.SympholightChallengeResponse: return new ENetSympholightChallengeResponse();
				case MessageLayer2Sympholight.SympholightCommandResponse: return new ENetSympholightCommandResponse();
				case MessageLayer2Sympholight.SympholightSyncRequest: return new ENetSympholightSyncRequest();
				case MessageLayer2Sympholight.SympholightSyncResponse: return new ENetSympholightSyncResponse();
				case MessageLayer2Sympholight.SympholightKnownInstancesRequest: return new ENetSympholightKnownInstancesRequest();
				case MessageLayer2Sympholight.SympholightKnownInstancesResponse: return new ENetSympholightKnownInstancesResponse();
				case MessageLayer2Sympholight.SympholightPushChange: return new ENetSympholightPushChange();
				case MessageLayer2Sympholight.SympholightPushChangeResponse: return new ENetSympholightPushChangeResponse();
				case MessageLayer2Sympholight.SympholightPublishDataSet: return new ENetSympholightPublishDataSet();
				case MessageLayer2Sympholight.SympholightPublishDataSetResponse: return new ENetSympholightPublishDataSetResponse();
				case MessageLayer2Sympholight.SympholightSuggestTime: return new ENetSympholightSuggestTime();
				case MessageLayer2Sympholight.SympholightSuggestTimeResponse: return new ENetSympholightSuggestTimeResponse();
				case MessageLayer2Sympholight.SympholightApplyAccept: return new ENetSympholightApplyAccept();
				case MessageLayer2Sympholight.SympholightDeclareMaster: return new ENetSympholightDeclareMaster();
				case MessageLayer2Sympholight.SympholightDeclareMasterResponse: return new ENetSympholightDeclareMasterResponse();
				case MessageLayer2Sympholight.SympholightStartMaster: return new ENetSympholightStartMaster();
				case MessageLayer2Sympholight.SympholightIdentifyMasterRequest: return new ENetSympholightIdentifyMasterRequest();
				case MessageLayer2Sympholight.SympholightIdentifyMasterResponse: return new ENetSympholightIdentifyMasterResponse();
				case MessageLayer2Sympholight.SympholightUpdateRequest: return new ENetSympholightUpdateRequest();
				case MessageLayer2Sympholight.SympholightUpdateResponse: return new ENetSympholightUpdateResponse();
				case MessageLayer2Sympholight.SympholightUpdateComplete: return new ENetSympholightUpdateComplete();
				default: return null;
			}
		}

		public System.Guid SessionIdentifier { get; set; }

		public System.Guid InstanceId { get; set; }

		public long AccessToken1 { get; set; }

		public long AccessToken2 { get; set; }

		public long AccessToken3 { get; set; }

		public long AccessToken4 { get; set; }

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(SessionIdentifier);
			writer.Write(InstanceId);
			writer.Write(AccessToken1);
			writer.Write(AccessToken2);
			writer.Write(AccessToken3);
			writer.Write(AccessToken4);
			WriteCommand(writer);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			SessionIdentifier = reader.ReadGuid();
			InstanceId        = reader.ReadGuid();
			AccessToken1      = reader.ReadInt64();
			AccessToken2      = reader.ReadInt64();
			AccessToken3      = reader.ReadInt64();
			AccessToken4      = reader.ReadInt64();
			ReadCommand(reader);
		}

		/// <summary>
		/// Writes what the command carries after the common part; nothing by default.
		/// </summary>
		protected virtual void WriteCommand(BinaryWriter writer)
		{
		}

		protected virtual void ReadCommand(BinaryReader reader)
		{
		}
	}
}
