namespace A
{
	/// <summary>
	/// Shared access point to the string data type.
	/// </summary>
	internal static class NNX
	{
		public static readonly UEK<string> E = NBX.kn;
	}
}
