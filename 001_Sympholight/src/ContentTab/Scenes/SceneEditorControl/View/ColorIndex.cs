namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	/// <summary>
	/// The colour parts of an RGBW(A) item, in the order of its channel positions.
	/// </summary>
	internal enum ColorIndex
	{
		R,
		G,
		B,
		W,
		A
	}
}
