namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	/// <summary>
	/// Takes its device item out of the scene: the item and its members are no longer touched.
	/// </summary>
	internal sealed class UntouchCommand
	{
		public ModelTreeViewItem Device { get; set; }

		public void Execute()
		{
			if (Device != null)
				Device.IsTouched = false;
		}
	}
}
