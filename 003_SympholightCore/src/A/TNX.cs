namespace A
{
	/// <summary>
	/// Shared access point to the object data type.
	/// </summary>
	internal static class TNX
	{
		public static readonly UEK<object> E = HBX.kj;
	}
}
