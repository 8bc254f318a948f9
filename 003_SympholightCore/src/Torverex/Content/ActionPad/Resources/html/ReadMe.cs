namespace Torverex.Content.ActionPad.Resources.html
{
	/// <summary>
	/// Marks the namespace under which the ActionPad's html pages and images are embedded in this
	/// assembly; the callers take its namespace and assembly to find those resources.
	/// </summary>
	public static class ReadMe
	{
	}
}
