/*
 * A childless tree node with an optional checkbox. It always passes a fresh, empty child
 * collection to the base class, and its check state starts as false.
 */
using System;
using Torverex.Base.Collections;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
	public class TreeNodeLeafItem : TreeNodeItemBase
	{
		private bool? _isChecked;
		private readonly bool _isCheckVisible;

		public TreeNodeLeafItem(
			string displayName,
			int sortOrder,
			NewBlockLibraryViewModel libraryViewModel,
			Guid templateId,
			bool canDragDrop,
			TargetInstance targetInstance,
			TreeNodeItem parent,
			IBlockType type = null,
			bool isCheckVisible = false,
			bool onlyShowOnTemplateEdit = false,
			string toolTip = "") : base(displayName, sortOrder, libraryViewModel, templateId, canDragDrop, targetInstance, type,
			parent, new ObservableRangeCollection<TreeNodeItemBase>(), onlyShowOnTemplateEdit, toolTip)
		{
			_isChecked = false;
			_isCheckVisible = isCheckVisible;
		}

		public bool? IsChecked
		{
			get { return _isChecked; }
			set
			{
				// Null writes are dropped, so the nullable check state only ever holds true or
				// false.
				if (_isChecked != value)
				{
					if (value != null)
					{
						_isChecked = value;
						OnPropertyChanged("IsChecked");
					}
				}
			}
		}

		public bool IsCheckVisible => _isCheckVisible;
	}
}
