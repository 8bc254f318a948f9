/*
 * Keeps a sorted, selectable list of the sequence objects in a DesignTimeContent and keeps their
 * identifiers unique. The constructor subscribes to the content's element and property events and
 * loads the existing sequences. Each one goes both into the sequences collection and into a
 * parallel list of SequenceViewItem wrappers, and a live-sorted ListCollectionView over the
 * wrappers orders them by Name. Element changes add or remove entries and names, while property
 * events keep view names and the name registry in step. Selection flows from the view's current
 * item into selectedView and out through SelectedSequenceChanged, and Dispose unhooks the content
 * events.
 */
namespace A
{
	using System;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Data;
	using Torverex.Base.Data;
	using Torverex.Content.Model;

	internal sealed class SequenceListController : IDisposable
	{
		#region Fields

		private readonly DesignTimeContent designTimeContent;
		private readonly ObservableCollection<DesignTimeContentObject> sequences;

		private SequenceListController.SequenceViewItem selectedView;

		private readonly UniqueNameComponent uniqueNames;

		private volatile bool disposed;

		private readonly ObservableCollection<SequenceViewItem> sequenceViews;

		private readonly ICollectionView sequenceCollectionView;

		#endregion

		#region External Constructors

		public SequenceListController(DesignTimeContent designTimeContent)
		{
			this.sequenceViews = new ObservableCollection<SequenceViewItem>();

			this.designTimeContent = designTimeContent;
			this.designTimeContent.ElementsChanged += this.OnContentElementsChanged;
			this.designTimeContent.PropertyChanging += this.OnContentPropertyChanging;
			this.designTimeContent.PropertyChanged += this.OnContentPropertyChanged;

			this.uniqueNames = new UniqueNameComponent(Torverex.Content.Model.Resources.StringTables.Msg_Sequence_New, '_', false, true);
			this.uniqueNames.SuggestName(Torverex.Content.Model.Resources.StringTables.Msg_Sequence_New, false);

			this.sequences = new ObservableCollection<DesignTimeContentObject>();
			// Sequences are loaded before the view exists, and CurrentChanged is hooked only after
			// the view is built. So the view's initial current item is not copied into
			// selectedView.
			this.LoadSequences();

			this.sequenceCollectionView = new ListCollectionView(this.SequenceViews);
			this.SequenceCollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			this.SequenceCollectionView.CurrentChanged += this.OnCurrentSequenceChanged;
			((ListCollectionView)this.SequenceCollectionView).IsLiveSorting = true;
		}

		#endregion

		#region Events

		internal event EventHandler SelectedSequenceChanged;

		#endregion

		#region Properties

		public ObservableCollection<SequenceListController.SequenceViewItem> SequenceViews
		{
			get
			{
				return this.sequenceViews;
			}
		}

		public ICollectionView SequenceCollectionView
		{
			get
			{
				return this.sequenceCollectionView;
			}
		}

		public DesignTimeContentObject SelectedSequence
		{
			get
			{
				return this.selectedView?.Sequence;
			}
		}

		#endregion

		#region Event Handling

		private void OnContentPropertyChanging(object sender, DesignTimePropertyEventArgs args)
		{
			// Releases the old identifier before it changes. OnContentPropertyChanged registers
			// the new one, so the two handlers work as a pair.
			if (args.Property.OwnerObject.Type.ContentClass.IsKindOf(Sequence.Class) &&
			    ReferenceEquals(args.Property.Description, BaseContentClass.PropertyIdentifier))
			{
				this.uniqueNames.ReleaseName(args.Property.Value as string);
			}
		}

		private void OnContentPropertyChanged(object sender, DesignTimePropertyEventArgs args)
		{
			// Only sequences already tracked in the sequences collection are handled; property
			// changes on other objects are ignored.
			if (args.Property.OwnerObject.Type.ContentClass.IsKindOf(Sequence.Class) && this.sequences.Contains(args.Property.OwnerObject))
			{
				if (ReferenceEquals(args.Property.Description, BaseContentClass.PropertyDisplayName))
				{
					DesignTimeContentObject item = args.Property.OwnerObject;

					foreach (SequenceListController.SequenceViewItem viewItem in this.SequenceViews)
					{
						// Views are matched to the owner object by ID rather than by reference.
						if (viewItem.Sequence.ID == item.ID)
						{
							viewItem.Name = (string)args.Property.Value;
							break;
						}
					}
				}

				if (ReferenceEquals(args.Property.Description, BaseContentClass.PropertyIdentifier))
				{
					string uniqueName = args.Property.Value as string;
					// Null or empty identifiers are not registered.
					if (!string.IsNullOrEmpty(uniqueName))
					{
						this.uniqueNames.RegisterNameWithoutCheck(uniqueName);
					}
				}
			}
		}

		private void OnCurrentSequenceChanged(object sender, EventArgs args)
		{
			// as yields null when the view has no current item or holds another type, and
			// SelectedSequence then returns null.
			this.selectedView = this.SequenceCollectionView.CurrentItem as SequenceViewItem;
			this.SelectedSequenceChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Private Methods

		private void LoadSequences()
		{
			// The registry is cleared and re-seeded before every existing identifier is
			// registered, so a reload does not keep names from removed sequences.
			this.uniqueNames.Clear();
			this.uniqueNames.SuggestName(Torverex.Content.Model.Resources.StringTables.Msg_Sequence_New, false);

			foreach (var sequence in this.designTimeContent.GetElementsByClass(Sequence.Class))
			{
				this.sequences.Add(sequence);
				SequenceViewItem viewItem = new SequenceViewItem(sequence);
				this.SequenceViews.Add(viewItem);

				this.uniqueNames.RegisterNameWithoutCheck(sequence.GetPropertyValue(BaseContentClass.PropertyIdentifier));
			}
		}

		private void OnContentElementsChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (DesignTimeContentObject item in args.NewItems)
					{
						if (item.Type.ContentClass.IsKindOf(Sequence.Class))
						{
							string uniqueName = item.GetPropertyValue(BaseContentClass.PropertyIdentifier);
							if (string.IsNullOrEmpty(uniqueName))
							{
								// A new sequence without an identifier gets a generated one, which
								// is written back to the object.
								uniqueName = this.uniqueNames.GetUniqueName(Torverex.Content.Model.Resources.StringTables.Msg_Sequence_New, true);
								item.SetPropertyValue(BaseContentClass.PropertyIdentifier, uniqueName);
							}
							else
							{
								this.uniqueNames.RegisterNameWithoutCheck(uniqueName);
							}

							// An empty display name defaults to the identifier, so a freshly
							// generated identifier is also the name shown in the list.
							if (string.IsNullOrEmpty(item.GetPropertyValue(BaseContentClass.PropertyDisplayName)))
							{
								item.SetPropertyValue(BaseContentClass.PropertyDisplayName, uniqueName);
							}

							this.sequences.Add(item);
							SequenceViewItem viewItem = new SequenceViewItem(item);
							this.SequenceViews.Add(viewItem);
						}
					}

					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (DesignTimeContentObject item in args.OldItems)
					{
						if (item.Type.ContentClass.IsKindOf(Sequence.Class))
						{
							this.sequences.Remove(item);
							this.RemoveSequenceView(item);

							this.uniqueNames.ReleaseName(item.GetPropertyValue(BaseContentClass.PropertyIdentifier));
						}
					}

					break;
				// Replace, Move and Reset rebuild both lists and the name registry from the
				// content.
				default:
					this.sequences.Clear();
					this.SequenceViews.Clear();
					this.LoadSequences();
					break;
			}
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Returns the largest Priority among tracked sequences, or 0 when there are none or every
		/// priority is 0 or below.
		/// </summary>
		internal int GetHighestPriority()
		{
			int result = 0;

			foreach (DesignTimeContentObject sequence in this.sequences)
			{
				int sequencePriority = sequence.GetPropertyValue(Sequence.PropertyPriority);
				if (sequencePriority > result)
				{
					result = sequencePriority;
				}
			}

			return result;
		}

		/// <summary>
		/// Empties only the backing collection; SequenceViews and the name registry keep their
		/// entries.
		/// </summary>
		public void ClearSequences()
		{
			this.sequences.Clear();
		}

		public void Reload()
		{
			this.sequences.Clear();
			this.SequenceViews.Clear();
			this.LoadSequences();
			// Moving to the first sorted item raises CurrentChanged, which refreshes selectedView,
			// when the current item changes.
			this.SequenceCollectionView.MoveCurrentToFirst();
		}

		/// <summary>
		/// Picks the sequence after the given one in insertion order, or the one before it when it
		/// is last. For [a, b, c], c yields b and a yields b. An untracked sequence gives IndexOf
		/// -1, so the first sequence is returned, and with fewer than two sequences the result is
		/// null.
		/// </summary>
		public DesignTimeContentObject GetNeighbourSequence(DesignTimeContentObject sequence)
		{
			if (this.sequences.Count > 1)
			{
				int index = this.sequences.IndexOf(sequence);
				int next = index + 1;
				return next != this.sequences.Count
					       ? this.sequences[next]
					       : this.sequences[index - 1];
			}

			return null;
		}

		private void RemoveSequenceView(DesignTimeContentObject sequence)
		{
			// The loop iterates a snapshot, and its bound is the count read before any removal, so
			// the loop stays valid while items are removed.
			SequenceListController.SequenceViewItem[] items = this.SequenceViews.ToArray();
			for (int index = 0, last = this.SequenceViews.Count; index < last; index += 1)
			{
				SequenceListController.SequenceViewItem view = items[index];
				if (view.Sequence == sequence)
				{
					// Remembers the current item so that removing a different entry does not leave
					// another one selected. If the removed view was current, or currency did not
					// move, nothing more is done.
					object currentItem = this.SequenceCollectionView.CurrentItem;
					this.SequenceViews.Remove(view);

					if (currentItem == null || currentItem == view || currentItem == this.SequenceCollectionView.CurrentItem)
					{
						break;
					}

					this.SequenceCollectionView.MoveCurrentTo(currentItem);
					break;
				}
			}
		}

		internal void SelectSequence(DesignTimeContentObject sequence)
		{
			foreach (SequenceListController.SequenceViewItem view in this.SequenceViews)
			{
				if (view.Sequence == sequence)
				{
					// Views are matched by reference. MoveCurrentTo raises CurrentChanged, which
					// updates selectedView and raises SelectedSequenceChanged.
					this.SequenceCollectionView.MoveCurrentTo(view);
					break;
				}
			}
		}

		#endregion

		public void Dispose()
		{
			this.Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			// Only the first call acts, and Dispose always passes true, so the content events are
			// unhooked once.
			if (this.disposed)
			{
				return;
			}

			this.disposed = true;
			if (disposing)
			{
				this.designTimeContent.ElementsChanged -= this.OnContentElementsChanged;
				this.designTimeContent.PropertyChanging -= this.OnContentPropertyChanging;
				this.designTimeContent.PropertyChanged -= this.OnContentPropertyChanged;
			}
		}

		public sealed class SequenceViewItem : INotifyPropertyChanged
		{
			#region Fields

			private string name;
			private readonly DesignTimeContentObject sequence;

			#endregion

			#region External Constructors

			public SequenceViewItem(DesignTimeContentObject sequence)
			{
				this.sequence = sequence;
				// Sequence here is this item's own property, so the field must be assigned before
				// the display name is read from the wrapped object.
				this.name = Sequence.GetPropertyValue(BaseContentClass.PropertyDisplayName);
			}

			#endregion

			#region Events

			public event PropertyChangedEventHandler PropertyChanged;

			#endregion

			#region Properties

			public string Name
			{
				get
				{
					// A null name reads as an empty string, so the sort and bindings never see
					// null.
					return this.name ?? string.Empty;
				}

				set
				{
					// PropertyChanged is raised only on a real change, and that event drives the
					// live sort.
					if (this.name != value)
					{
						this.name = value;
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
					}
				}
			}

			public DesignTimeContentObject Sequence
			{
				get
				{
					return this.sequence;
				}
			}

			#endregion
		}
	}
}
