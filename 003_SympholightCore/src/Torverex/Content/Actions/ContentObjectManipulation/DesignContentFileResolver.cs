namespace Torverex.Content.Actions.ContentObjectManipulation
{
	/// <summary>
	/// The localized texts of the import dialogs by their full key; the texts come from
	/// <see cref="TextContentManager"/> (whose table is not in this repository, so a key stands for
	/// its own text).
	/// </summary>
	public static class DesignContentFileResolver
	{
		/// <summary>The text before the name of the object that already exists.</summary>
		public const string stringKeyHint = "import_feedback_hint";

		/// <summary>The text after the name of the object that already exists.</summary>
		public const string stringEnd = "import_feedback_end";

		public static string GetLocalByFullName(string fullName)
		{
			return TextContentManager.GetText(fullName);
		}
	}
}
