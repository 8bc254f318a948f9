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
		SympholightKnownInstancesResponse = 20
	}
}
