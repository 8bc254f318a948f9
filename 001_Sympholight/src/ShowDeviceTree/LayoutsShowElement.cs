/*
 * A tree node holding just a name, which raises a change notification when set; its editability is
 * a fixed value.
 */
using A;

namespace Sympholight.ShowDeviceTree
{
	public class LayoutsShowElement : ShowElement
	{
		private string name = "";

		public LayoutsShowElement(string name)
		{
			Name = name;
		}

		sealed public override string Name
		{
			get { return name; }
			set {
				name = value;
				OnPropertyChanged(MF.IQ(34518));
			}
		}

		public override bool IsEditable => OF.IQ(51838) != 0;
	}
}
