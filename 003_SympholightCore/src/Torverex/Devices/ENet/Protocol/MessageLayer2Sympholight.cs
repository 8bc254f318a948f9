namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Second level of the Sympholight remote-control messages (layer 1
	/// <see cref="MessageLayer1ENet.Sympholight"/>): the commands one instance sends another, the
	/// challenge that signs them and the licence sharing.
	/// </summary>
	public enum MessageLayer2Sympholight : ushort
	{
		SympholightChallengeRequest = 1,
		SympholightRestartCommand = 2,
		SympholightTriggerUpdateCommand = 3,
		SympholightResetToDefaultsCommand = 4,
		SympholightMuteCommand = 5,
		SympholightUnloadShowCommand = 6,
		SympholightSetConfigurationCommand = 7,
		SympholightSetNameCommand = 8,
		SympholightSetNetworkCommand = 9,
		SympholightShareLicenseRequest = 10,
		SympholightShareLicenseRefresh = 11,
		SympholightShareLicenseRelease = 12,
		SympholightShareLicenseResponse = 13,
		SympholightShareLicenseRefreshResponse = 14,
		SympholightChallengeResponse = 15,
		SympholightCommandResponse = 16,
		SympholightSyncRequest = 17,
		SympholightSyncResponse = 18,
		SympholightKnownInstancesRequest = 19,
		SympholightKnownInstancesResponse = 20,
		// the messages of the cooperation's data synchronization (numbers of this program)
		SympholightPushChange = 21,
		SympholightPushChangeResponse = 22,
		SympholightPublishDataSet = 23,
		SympholightPublishDataSetResponse = 24,
		SympholightSuggestTime = 25,
		SympholightSuggestTimeResponse = 26,
		SympholightApplyAccept = 27,
		SympholightDeclareMaster = 28,
		SympholightDeclareMasterResponse = 29,
		SympholightStartMaster = 30,
		SympholightIdentifyMasterRequest = 31,
		SympholightIdentifyMasterResponse = 32,
		SympholightUpdateRequest = 33,
		SympholightUpdateResponse = 34,
		SympholightUpdateComplete = 35
	}
}
