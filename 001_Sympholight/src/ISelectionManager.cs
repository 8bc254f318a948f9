using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Arrangement;
using Sympholight.PropertyEditor.LayoutModel;

namespace Sympholight
{
	/// <summary>
	/// The selections of the editors: devices in the trees, layout elements in the 3D view, and the
	/// fixture selection shown in the property editor.
	/// </summary>
	public interface ISelectionManager
	{
		FixtureSelectionObject FixtureSelectionObject { get; }

		ObservableCollection<object> ShowTreeSelection { get; }

		ObservableCollection<object> ControllerTreeSelection { get; }

		ObservableCollection<Tuple<int, LayoutElement>> Control3DSelection { get; }

		Layout SelectedLayout { get; }

		void UpdateSelectionThreadSafe(IList<object> newSelectionList, bool updateSynchronous = false);
	}
}
