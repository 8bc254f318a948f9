namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Why a slave did not (yet) take a published data set.
	/// </summary>
	public enum PublishDataSetResponseErrorCode : ushort
	{
		NoError = 0,
		DataRevision = 1,
		DataIntegrity = 2,
		ApplyTimeUnacceptableDueToFrequency = 3,
		MasterLatencyExcessive = 4,
		TransactionNumberAlreadyUsed = 5,
		CooperationAccepted = 6,
		ApplyTimeBehindDataSet = 7,
		RevisionNumberMismatch = 8,
		TimeNotSynchronized = 9
	}
}
