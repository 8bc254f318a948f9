using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;

namespace Sympholight.Editor
{
    /// <summary>
    /// The layout editor of the setup tab: the layouts of the show's layout model and the one the
    /// editors currently work on. Changes go through the undo/redo manager it was given.
    /// </summary>
    public sealed class LayoutEditor
    {
        /// <summary>
        /// Names of the files a layout merge import keeps in its command cache folder: the copy
        /// of the merged file and the undo record.
        /// </summary>
        public const string MergeSlxFileName = "MergeLayout.slx";

        public const string ExportSlxFileName = "MergeLayoutUndo.slx";

        private readonly LayoutModel layoutModel;
        private readonly ICommandManager undoRedoManager;
        private Layout currentLayout;

        public LayoutEditor(LayoutModel layoutModel, ICommandManager undoRedoManager)
        {
            this.layoutModel = layoutModel ?? throw new ArgumentNullException(nameof(layoutModel));
            this.undoRedoManager = undoRedoManager;
            ((INotifyCollectionChanged)this.layoutModel.Layouts).CollectionChanged += OnLayoutsChanged;
        }

        /// <summary>
        /// Raised after <see cref="CurrentLayout"/> changed.
        /// </summary>
        public event EventHandler CurrentLayoutChanged;

        public LayoutModel LayoutModel => layoutModel;

        public ICommandManager UndoRedoManager => undoRedoManager;

        /// <summary>
        /// The layouts of the layout model, in their order.
        /// </summary>
        public ReadOnlyObservableCollection<Layout> Layouts => layoutModel.Layouts;

        /// <summary>
        /// The layout the editors work on; null when there is none. Setting the same layout again
        /// raises nothing.
        /// </summary>
        public Layout CurrentLayout
        {
            get => currentLayout;
            set
            {
                if (ReferenceEquals(currentLayout, value))
                    return;

                currentLayout = value;
                CurrentLayoutChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The group <paramref name="groupId"/> of the layout <paramref name="layoutId"/>; null when
        /// the model has no such layout or the layout no such group.
        /// </summary>
        public LayoutGroup FindGroupInLayout(Guid layoutId, Guid groupId)
        {
            return layoutModel.GetLayout(layoutId)?.GetGroupByGuid(groupId);
        }

        /// <summary>
        /// When the current layout leaves the model, the editor moves to the layout that took its
        /// place in the list, else to the last one, else to none.
        /// </summary>
        private void OnLayoutsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (currentLayout == null || layoutModel.Layouts.Contains(currentLayout))
                return;

            int index = e.OldStartingIndex;
            var layouts = layoutModel.Layouts;
            if (index >= 0 && index < layouts.Count)
                CurrentLayout = layouts[index];
            else
                CurrentLayout = layouts.Count > 0 ? layouts[layouts.Count - 1] : null;
        }
    }
}
