namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	/// Plain folder node of the show tree (element effects, busses, DALI, fixture folders): a
	/// caption and its children.
	/// </summary>
	public class GenericShowElement : ShowElement
	{
		private string name;

		public GenericShowElement(string name)
		{
			this.name = name;
		}

		public override string Name
		{
			get => name;
			set
			{
				name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		/// <summary>
		/// Folder captions are set by the tree, not by the user.
		/// </summary>
		public override bool IsEditable => false;
	}
}
