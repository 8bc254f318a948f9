using System.Collections.ObjectModel;

namespace Sympholight.Common.MultiSelectTreeView
{
	/// <summary>
	/// Base node of the multi-select trees: a display name, the parent and the children, which a
	/// lazily loading node fills only when it is first expanded.
	/// </summary>
	public class MultiSelectTreeViewModel : NotifyChangeBase
	{
		/// <summary>
		/// Placeholder child of a lazily loading node that was not expanded yet, so the view shows
		/// an expander.
		/// </summary>
		private static readonly MultiSelectTreeViewModel DummyChild = new MultiSelectTreeViewModel();

		private string _displayName;
		private bool _isExpanded;

		public MultiSelectTreeViewModel(MultiSelectTreeViewModel parent, bool lazyLoading)
		{
			Parent = parent;
			if (lazyLoading)
				Children.Add(DummyChild);
		}

		private MultiSelectTreeViewModel()
		{
		}

		public MultiSelectTreeViewModel Parent { get; }

		public ObservableCollection<MultiSelectTreeViewModel> Children { get; } = new ObservableCollection<MultiSelectTreeViewModel>();

		public string DisplayName
		{
			get => _displayName;
			set => SetProperty(ref _displayName, value);
		}

		/// <summary>
		/// Expanding a lazily loading node for the first time replaces the placeholder by the
		/// children LoadChildren adds.
		/// </summary>
		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				SetProperty(ref _isExpanded, value);
				if (value && Children.Count == 1 && Children[0] == DummyChild)
				{
					Children.Remove(DummyChild);
					LoadChildren();
				}
			}
		}

		protected virtual void LoadChildren()
		{
		}
	}
}
