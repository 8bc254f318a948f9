/*
 * Mirrors one ActionPad editor document as a tree node whose children are the editor's tab pages.
 * The constructor reads the existing tabs from the editor control's spec. It then subscribes to
 * the control manager's page events, so later adds, removals, reorders, renames and selections
 * update Pages; Dispose removes these subscriptions. A rename of the node flows outward through
 * EditableObjectChanged to the window title, the spec's display name and the property pane, and a
 * display-name change on the spec flows back into Name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using ActiproSoftware.Windows.Controls.Docking;

using Torverex.Base.Collections;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

using Sympholight.ActionPad.EditorLibrary.Event;

namespace Sympholight.ActionPad.EditorLibrary.ViewModel
{
    public class GuiEditorTreeItemViewModel : ListBoxItemViewModel, IDisposable
    {
        private readonly ObservableRangeCollection<PageTreeItemViewModel> mPages;
        private readonly DocumentWindow mDocWindow;
        private readonly GuiEditorControl mControl;
        private bool mIsDisposed;

        public GuiEditorTreeItemViewModel(string name, DocumentWindow docWindow)
            : base(name)
        {
            mPages = new ObservableRangeCollection<PageTreeItemViewModel>();
            mDocWindow = docWindow;
            // Null when the window does not host a GuiEditorControl; the node then starts with no
            // pages and subscribes to no control events.
            mControl = docWindow.Content as GuiEditorControl;

            if (Control != null)
            {
                #region Loads Tabs for editing

                // The item collection may be null, and items that are not tabs are skipped, so
                // Pages holds only tab pages in their stored order.
                var pages = Control.Spec.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(ApContent.PropertyItems);

                if (pages != null)
                {
                    foreach (var page in pages)
                    {
                        if (ApTab.Type == page.Type)
                        {
                            string successiveId = page.GetPropertyValue<string, string>(ApBasic.PropertyId);
                            string text = page.GetPropertyValue<string, string>(ApTab.PropertyText);

                            Pages.Add(new PageTreeItemViewModel(text, successiveId, this));

                        }
                    }
                }

                #endregion Loads Tabs for editing

                Control.ControlManager.PageAddedHandler += OnPageAddedHandler;
                Control.ControlManager.PageRemovedHandler += OnPageRemovedHandler;
                Control.ControlManager.PageOrderedHandler += OnPageOrderdHandler;
                Control.ControlManager.PageChangedHandler += OnPageChangedHandler;
                Control.ControlManager.PageSelectedHandler += OnPageSelectedHandler;
                // Listens on the spec's owner, so changes to other objects arrive too;
                // PropertyChanged filters them out.
                Control.Spec.Owner.PropertyChanged += PropertyChanged;
            }

            // The node listens to its own rename notification, and OnEditableObjectChanged
            // receives this node as the sender.
            EditableObjectChanged += OnEditableObjectChanged;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool) is private and is called only with true; mIsDisposed makes a second call
        /// do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!mIsDisposed)
            {
                if (disposing)
                {
                    if (Control != null)
                    {
                        Control.ControlManager.PageAddedHandler -= OnPageAddedHandler;
                        Control.ControlManager.PageRemovedHandler -= OnPageRemovedHandler;
                        Control.ControlManager.PageOrderedHandler -= OnPageOrderdHandler;
                        Control.ControlManager.PageChangedHandler -= OnPageChangedHandler;
                        Control.ControlManager.PageSelectedHandler -= OnPageSelectedHandler;
                        Control.Spec.Owner.PropertyChanged -= PropertyChanged;
                    }
                    EditableObjectChanged -= OnEditableObjectChanged;
                }

                mIsDisposed = true;
            }
        }

        /// <summary>
        /// Copies a display-name change of this editor's spec into Name. The setter then writes the
        /// name back to the spec. If that write raises this event again, Name already holds the
        /// value, so the setter does nothing and the loop ends.
        /// </summary>
        private void PropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            if (e.Property.Description == BaseContentClass.PropertyDisplayName
                &&
                e.Property.OwnerObject == Control.Spec)
            {
                Name = (string)e.Property.Value;
            }
        }

        public DocumentWindow DocWindow => mDocWindow;

        public GuiEditorControl Control => mControl;

        public ObservableCollection<PageTreeItemViewModel> Pages => mPages;

        /// <summary>
        /// A negative index appends; otherwise Insert requires 0 &lt;= index &lt;= Pages.Count. The
        /// node is expanded so the new page is visible.
        /// </summary>
        public void OnPageAddedHandler(object sender, PageAddedEventArgs args)
        {
            if (args.Index < 0)
            {
                Pages.Add(new PageTreeItemViewModel(args.Name, args.Id, this));
            }
            else
            {
                Pages.Insert(args.Index, new PageTreeItemViewModel(args.Name, args.Id, this));
            }

            IsExpanded = true;
        }

        /// <summary>
        /// Finds the first page with a matching id, then removes it after the loop, because
        /// removing inside the foreach would break the enumerator. An unknown id leaves Pages
        /// unchanged.
        /// </summary>
        public void OnPageRemovedHandler(object sender, PageRemovedEventArgs args)
        {
            PageTreeItemViewModel item = null;

            foreach (var page in Pages)
            {
                if (page.Id == args.Id)
                {
                    item = page;
                    break;
                }
            }

            if (item != null)
            {
                Pages.Remove(item);
            }
        }

        /// <summary>
        /// Builds a list in the order of args.Ids, taking the first page that matches each id. Ids
        /// with no page are skipped, and pages not named in args.Ids are left out. For example, ids
        /// [b, a] over pages [a, b, c] give [b, a], which ReplaceRange then passes to mPages.
        /// </summary>
        public void OnPageOrderdHandler(object sender, PageOrderedEventArgs args)
        {
            IList<PageTreeItemViewModel> pages = new List<PageTreeItemViewModel>();

            for (int i = 0; i < args.Ids.Length; i++)
            {
                for (int j = 0; j < Pages.Count; j++)
                {
                    if (args.Ids[i] == Pages[j].Id)
                    {
                        pages.Add(Pages[j]);
                        break;
                    }
                }
            }

            mPages.ReplaceRange(pages);
        }

        /// <summary>
        /// Only the first page with the matching id is renamed.
        /// </summary>
        public void OnPageChangedHandler(object sender, PageChangedEventArgs args)
        {
            foreach (var page in Pages)
            {
                if (page.Id == args.Id)
                {
                    page.Name = args.Name;
                    break;   
                }
            }
        }

        /// <summary>
        /// Sets IsSelected on every page with the matching id; other pages keep their current flag.
        /// </summary>
        public void OnPageSelectedHandler(object sender, PageSelectedEventArgs args)
        {
            foreach (var page in Pages)
            {
                if (page.Id == args.Id)
                {
                    page.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Handles renames of this node; a sender that is not a GuiEditorTreeItemViewModel is
        /// ignored. The window title is always updated, but the spec's display name and the
        /// property pane are updated only when a control exists.
        /// </summary>
        public void OnEditableObjectChanged(object sender, EventArgs args)
        {
            var vm = sender as GuiEditorTreeItemViewModel;

            if (vm == null)
                return;

            // Rename-Document to guieditor.name.
            vm.DocWindow.Title = vm.Name;

            if (vm.Control == null)
                return;

            // Rename-Content to guieditor.name.
            vm.Control.Spec.SetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName, vm.Name);

            // Update Property-Pane
            vm.Control.ControlManager.RefreshProperty();
        }

        private bool HasSelectedPage()
        {
            foreach (var page in Pages)
            {
                if (page.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
