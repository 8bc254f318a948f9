namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
	using Helper;

	/// <summary>
	/// Uploads the show to a remote instance: opens the show upload dialog of the element through
	/// <see cref="ShowUploadCommandBase"/>.
	/// </summary>
	internal sealed class FileUploaderControlViewModel
	{
		private readonly ShowUploadCommandBase showUpload;

		public FileUploaderControlViewModel(ShowUploadCommandBase showUpload)
		{
			this.showUpload = showUpload;
		}

		public void UploadAndLoadShow(TreeElement element) => this.showUpload.ExecuteShowUpload(element);
	}
}
