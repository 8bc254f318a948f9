namespace Sympholight.EffectTemplateLibrary.DataModel
{
	/// <summary>
	/// Handles a user template being added to or removed from the library.
	/// </summary>
	public delegate void EffectTemplatesEventHandler(object sender, EffectTemplate template);
}
