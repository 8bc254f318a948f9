namespace Torverex.Content
{
	/// <summary>
	/// The display texts of the program by key (for example "plugin_dali_ballast"). The table of
	/// texts the product ships is not in this repository, so a key stands for its own text.
	/// </summary>
	public static class TextContentManager
	{
		public static string GetText(string key)
		{
			return key ?? string.Empty;
		}
	}
}
