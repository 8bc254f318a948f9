using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Builds the ENet2 messages this program sends, filled from the local and remote device.
	/// </summary>
	public static class ENet2MessageCreator
	{
		public static ENetDeviceInfoWhoIsThere CreateENetDeviceInfoWhoIsThere(LocalENet2Device localDevice, string deviceName, ENetRoutingMode routingMode,
			ENetPasswordType passwordTypeAdmin, ENetPasswordType passwordTypeUser, ENetDeviceGroup deviceGroup, ENetDeviceType requestedDeviceType,
			ENetNetworkArea networkArea, byte hopCount)
		{
			return new ENetDeviceInfoWhoIsThere
			{
				DeviceName          = deviceName,
				DeviceTypeSender    = localDevice.DeviceType,
				DeviceGroupSender   = deviceGroup,
				RoutingModeSender   = routingMode,
				AddressIpSender     = new IpAddress(localDevice.Port.IpAddress),
				IpSubNetMaskSender  = new IpAddress(localDevice.Port.SubnetMask),
				AddressMacSender    = new MacAddress(localDevice.Port.PhysicalAddress),
				PasswordTypeAdmin   = passwordTypeAdmin,
				PasswordTypeUser    = passwordTypeUser,
				VersionHardware     = localDevice.HardwareVersion,
				VersionSoftware     = localDevice.SoftwareVersion,
				RequestedDeviceType = requestedDeviceType,
				NetworkArea         = networkArea,
				HopCount            = hopCount
			};
		}

		public static ENetConnectionSelect CreateENetConnectionSelect(LocalENet2Device localDevice)
		{
			return new ENetConnectionSelect
			{
				AddressMacSender = new MacAddress(localDevice.Port.PhysicalAddress),
				DeviceTypeSender = localDevice.DeviceType
			};
		}

		public static ENetConnectionBlink CreateENetConnectionBlink(LocalENet2Device localDevice, RemoteENetDevice remoteDevice, ushort duration, ushort onTime, ushort offTime)
		{
			return new ENetConnectionBlink
			{
				AddressMacTarget = new MacAddress(remoteDevice.Mac),
				Duration         = duration,
				OnTime           = onTime,
				OffTime          = offTime
			};
		}

		public static ENetDeviceCommand CreateENetDeviceReset(RemoteENetDevice remoteDevice)
		{
			return new ENetDeviceCommand(ENetDeviceCommand.ResetLayer2) { AddressMacTarget = new MacAddress(remoteDevice.Mac) };
		}

		public static ENetDeviceCommand CreateENetDeviceSetRunlevel(RemoteENetDevice remoteDevice, ENetRunlevel runlevel)
		{
			return new ENetDeviceCommand(ENetDeviceCommand.SetRunlevelLayer2) { AddressMacTarget = new MacAddress(remoteDevice.Mac), Runlevel = runlevel };
		}

		public static ENetDmxData CreateENetDmxData(RemoteENetDevice remoteDevice, int port, byte startByte, byte[] data, uint frameId)
		{
			return new ENetDmxData
			{
				AddressMacTarget = new MacAddress(remoteDevice.Mac),
				Port             = (byte) port,
				StartByte        = startByte,
				FrameId          = frameId,
				Data             = data
			};
		}
	
		public static ENetSympholightChallengeRequest CreateENetSympholightChallengeRequest(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightChallengeRequest { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightRestartCommand CreateENetSympholightRestartCommand(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightRestartCommand { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightTriggerUpdateCommand CreateENetSympholightTriggerUpdateCommand(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightTriggerUpdateCommand { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightResetToDefaultsCommand CreateENetSympholightResetToDefaultsCommand(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightResetToDefaultsCommand { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightMuteCommand CreateENetSympholightMuteCommand(System.Guid sessionIdentifier, System.Guid instanceId, bool doMute)
			=> new ENetSympholightMuteCommand { SessionIdentifier = sessionIdentifier, InstanceId = instanceId, DoMute = doMute ? (byte) 1 : (byte) 0 };

		public static ENetSympholightUnloadShowCommand CreateENetSympholightUnloadShowCommand(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightUnloadShowCommand { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightSetConfiguration CreateENetSympholightSetConfiguration(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightSetConfiguration { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightSetName CreateENetSympholightSetName(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightSetName { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightSetNetwork CreateENetSympholightSetNetwork(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightSetNetwork { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightShareLicenseRequest CreateENet2ShareLicenseRequest(System.Guid sessionIdentifier, System.Guid instanceId, int licenseLevel)
			=> new ENetSympholightShareLicenseRequest { SessionIdentifier = sessionIdentifier, InstanceId = instanceId, LicenseLevel = licenseLevel };

		public static ENetSympholightShareLicenseRefresh CreateENet2ShareLicenseRefresh(System.Guid sessionIdentifier, System.Guid instanceId, int licenseLevel)
			=> new ENetSympholightShareLicenseRefresh { SessionIdentifier = sessionIdentifier, InstanceId = instanceId, LicenseLevel = licenseLevel };

		public static ENetSympholightShareLicenseRelease CreateENet2ShareLicenseRelease(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightShareLicenseRelease { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightSyncRequest CreateENetSympholightSyncRequest(System.Guid sessionIdentifier, System.Guid instanceId, uint transactionNumber, long requestTimestamp)
			=> new ENetSympholightSyncRequest { SessionIdentifier = sessionIdentifier, InstanceId = instanceId, TransactionNumber = transactionNumber, RequestTimestamp = requestTimestamp };

		public static ENetSympholightSyncResponse CreateENetSympholightSyncResponse(System.Guid sessionIdentifier, System.Guid instanceId, uint transactionNumber, long clock,
			long engineStartTime, long requestTimestamp, ushort masterClockDistance)
			=> new ENetSympholightSyncResponse
			{
				SessionIdentifier = sessionIdentifier, InstanceId = instanceId, TransactionNumber = transactionNumber, Clock = clock,
				EngineStartTime = engineStartTime, RequestTimestamp = requestTimestamp, MasterClockDistance = masterClockDistance
			};

		public static ENetSympholightKnownInstancesRequest CreateENetSympholightKnownInstancesRequest(System.Guid sessionIdentifier, System.Guid instanceId)
			=> new ENetSympholightKnownInstancesRequest { SessionIdentifier = sessionIdentifier, InstanceId = instanceId };

		public static ENetSympholightKnownInstancesResponse CreateENetSympholightKnownInstancesResponse(System.Guid sessionIdentifier, System.Guid instanceId, System.Guid[] instances)
			=> new ENetSympholightKnownInstancesResponse { SessionIdentifier = sessionIdentifier, InstanceId = instanceId, Instances = instances };
			// The cooperation's data synchronization: sender (the session), addressed instance (empty for all), transaction, ..., feature handler type.
		public static ENetSympholightPushChange CreateENetSympholightPushChange(System.Guid sender, System.Guid target, uint transactionNumber, uint revision, int checksum, byte[] data, ushort featureHandlerType)
			=> new ENetSympholightPushChange { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, Checksum = checksum, Data = data, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightPushChangeResponse CreateENetSympholightPushChangeResponse(System.Guid sender, System.Guid target, uint transactionNumber, CooperationResponseStatus status, PushChangeResponseErrorCode errorCode, ushort featureHandlerType)
			=> new ENetSympholightPushChangeResponse { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, ResponseStatus = status, ErrorCode = errorCode, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightPublishDataSet CreateENetSympholightPublishDataSet(System.Guid sender, System.Guid target, uint transactionNumber, byte[] dataSet, int checksum, uint revision, ulong applyTime, ulong publishTime, ushort featureHandlerType)
			=> new ENetSympholightPublishDataSet { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, DataSet = dataSet, Checksum = checksum, Revision = revision, ApplyTime = applyTime, PublishTime = publishTime, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightPublishDataSetResponse CreateENetSympholightPublishDataSetResponse(System.Guid sender, System.Guid target, uint transactionNumber, CooperationResponseStatus status, PublishDataSetResponseErrorCode errorCode, long offset, ushort featureHandlerType)
			=> new ENetSympholightPublishDataSetResponse { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, ResponseStatus = status, ErrorCode = errorCode, Offset = offset, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightSuggestTime CreateENetSympholightSuggestTime(System.Guid sender, System.Guid target, uint transactionNumber, uint revision, ulong applyTime, ushort featureHandlerType)
			=> new ENetSympholightSuggestTime { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, ApplyTime = applyTime, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightSuggestTimeResponse CreateENetSympholightSuggestTimeResponse(System.Guid sender, System.Guid target, uint transactionNumber, uint revision, CooperationResponseStatus status, SuggestTimeResponseErrorCode errorCode, long offset, ushort featureHandlerType)
			=> new ENetSympholightSuggestTimeResponse { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, ResponseStatus = status, ErrorCode = errorCode, Offset = offset, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightApplyAccept CreateENetSympholightApplyAccept(System.Guid sender, System.Guid target, uint transactionNumber, uint revision, ulong applyTime, ushort featureHandlerType)
			=> new ENetSympholightApplyAccept { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, ApplyTime = applyTime, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightDeclareMaster CreateENetSympholightDeclareMaster(System.Guid sender, System.Guid target, uint transactionNumber, uint revision, uint priority, int performanceIndicator, ushort featureHandlerType)
			=> new ENetSympholightDeclareMaster { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, Priority = priority, PerformanceIndicator = performanceIndicator, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightDeclareMasterResponse CreateENetSympholightDeclareMasterResponse(System.Guid sender, System.Guid target, uint transactionNumber, CooperationResponseStatus status, DeclareMasterResponseErrorCode errorCode, ushort featureHandlerType)
			=> new ENetSympholightDeclareMasterResponse { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, ResponseStatus = status, ErrorCode = errorCode, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightStartMaster CreateENetSympholightStartMaster(System.Guid sender, System.Guid target, uint transactionNumber, uint revision, ushort featureHandlerType)
			=> new ENetSympholightStartMaster { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightIdentifyMasterResponse CreateENetSympholightIdentifyMasterResponse(System.Guid sender, System.Guid target, uint transactionNumber, ushort featureHandlerType)
			=> new ENetSympholightIdentifyMasterResponse { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightUpdateRequest CreateENetSympholightUpdateRequest(System.Guid sender, System.Guid target, uint transactionNumber, int revision, int packetId, ushort featureHandlerType)
			=> new ENetSympholightUpdateRequest { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, PacketId = packetId, FeatureHandlerType = featureHandlerType };

		public static ENetSympholightUpdateResponse CreateENetSympholightUpdateResponse(System.Guid sender, System.Guid target, uint transactionNumber, int revision, uint packetId, uint packetCount, int checksum, byte[] data,
			ushort featureHandlerType, uint packetLength, uint totalLength)
			=> new ENetSympholightUpdateResponse
			{
				SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, PacketId = packetId, PacketCount = packetCount, Checksum = checksum, Data = data,
				FeatureHandlerType = featureHandlerType, PacketLength = packetLength, TotalLength = totalLength
			};

		public static ENetSympholightUpdateComplete CreateENetSympholightUpdateComplete(System.Guid sender, System.Guid target, uint transactionNumber, int revision, ushort featureHandlerType)
			=> new ENetSympholightUpdateComplete { SenderInstanceId = sender, InstanceId = target, TransactionNumber = transactionNumber, Revision = revision, FeatureHandlerType = featureHandlerType };
	}
}
