namespace A
{
	/// <summary>
	/// Shared access point to the boolean data type.
	/// </summary>
	internal static class ZNX
	{
		public static readonly UEK<bool> E = GBX.jv;
	}
}
