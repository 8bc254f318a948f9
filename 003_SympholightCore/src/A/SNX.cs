namespace A
{
	/// <summary>
	/// Shared access point to the long data type.
	/// </summary>
	internal static class SNX
	{
		public static readonly UEK<long> E = VBX.kf;
	}
}
