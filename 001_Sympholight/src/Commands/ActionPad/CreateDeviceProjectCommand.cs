/*
 * Creates a new device project root in the design-time content, and undoes that creation by
 * snapshotting it and then deleting it. On first execution it builds an empty root under the
 * target id and, if a source device is given, copies that device's properties, pages and page
 * controls into it with fresh ids. It then names the root and opens an editor on it. Undo saves
 * the root, each page and each page control into the two persistence fields before deleting the
 * pages and the editor. A non-empty type set sends the next execution down the
 * restore-from-snapshot path instead of building again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Sympholight.ActionPad;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;

namespace Sympholight.Commands.ActionPad
{
    public class CreateDeviceProjectCommand : AbstractCommand
    {
        private readonly IEditorDocument editorDocument;
        private readonly string newName;
        private readonly Guid sourceDeviceId;
        private readonly Guid targetDeviceId;
        private readonly DesignTimeContent designTimeContent;
        /// <summary>
        /// Filled only by UnExecuteCore. A non-empty set tells ExecuteCore that a snapshot exists
        /// to restore from. Being a set, it holds each content type once, however many objects
        /// share it.
        /// </summary>
        private readonly HashSet<ContentObjectType> persistentTypes = new HashSet<ContentObjectType>();
        /// <summary>
        /// Snapshots taken on undo and replayed on redo: the root first, then each page followed by
        /// that page's controls.
        /// </summary>
        private readonly List<PersistentContentObject> persistentObjects = new List<PersistentContentObject>();

        public CreateDeviceProjectCommand(IEditorDocument editorDocument, DesignTimeContent designTimeContent, Guid sourceDeviceId, Guid targetDeviceId, string newName, CommandManager.FocusDelegate focus):base(focus)
        {
            this.editorDocument = editorDocument;
            this.sourceDeviceId = sourceDeviceId;
            this.newName = newName;
            this.targetDeviceId = targetDeviceId;
            this.designTimeContent = designTimeContent;
        }

        protected override void ExecuteCore()
        {
            // Redo path: objects are rebuilt from the snapshots rather than built again, so the
            // fresh ids and identifiers generated on the first run are not generated a second
            // time.
            if (persistentTypes.Count > 0)
            {
                var reader = new PersistentModelReader(this.designTimeContent, new List<ContentObjectType>(persistentTypes));
                foreach (var persistentObject in persistentObjects)
                {
                    DesignTimeContentObject contentObject;
                    reader.ReadContentObject(persistentObject, out contentObject);
                }

                // Called once, after every snapshot has been read, so properties left pending
                // during the loop can be settled against the complete set of objects.
                reader.ResolvePendingProperties();
                
                // The editor is opened on the restored root. If the lookup finds nothing, no
                // editor is opened.
                var apRoot = this.designTimeContent.Find(targetDeviceId);
                if (apRoot != null)
                {
                    this.editorDocument.CreateEditor(apRoot, true);
                }
            }
            else
            {
                // First execution creates an empty root under the caller's target id; undo and
                // later redo find the project by that same id.
                var apRoot = this.designTimeContent.CreateObject(ApContent.Type, this.targetDeviceId);
                // Guid.Empty as the source means a blank project; otherwise the source editor's
                // content is copied. If no editor is open for the source, the root stays empty but
                // is still named and opened below.
                if (sourceDeviceId != Guid.Empty && apRoot != null)
                {
                    //拷贝原始设备数据
                    var sourceGuiEditorTreeItemViewModel = this.editorDocument.FindEditor(sourceDeviceId);
                    if (sourceGuiEditorTreeItemViewModel != null)
                    {
                        foreach (var property in sourceGuiEditorTreeItemViewModel.Control.Spec.Properties)
                        {
                            // The page list is skipped here so the new root does not share the
                            // source's pages; it is rebuilt below from copies.
                            if (ApContent.PropertyItems != property.Description)
                            {
                                apRoot.GetProperty(property.Description).Value = property.Value;
                            }
                        }

                        // Distinct keeps a page that is listed more than once from being copied
                        // twice.
                        foreach (var page in sourceGuiEditorTreeItemViewModel.Control.Spec.GetPropertyValue(ApContent.PropertyItems).Distinct())
                        {
                            var tabPage = page.ShallowClone();
                            // Each copied page gets a new id: "TabPage" followed by the 32 hex
                            // digits of a fresh Guid with its dashes removed.
                            var pageNewPropertyId = "TabPage" + Guid.NewGuid().ToString().Replace("-", "");
                            // The copy's identifier is made unique against the content, starting
                            // from the source page's identifier.
                            var pageNewPropertyIdentifier = this.designTimeContent.GetUniqueIdentifier(tabPage.Type, tabPage.GetPropertyValue(BaseContentClass.PropertyIdentifier));
                            tabPage.SetPropertyValue(ApBasic.PropertyId, pageNewPropertyId);
                            tabPage.SetPropertyValue(ApBasic.PropertyParentId, pageNewPropertyId);
                            tabPage.SetPropertyValue(ApTab.PropertyApRoot, apRoot);
                            tabPage.SetPropertyValue(BaseContentClass.PropertyIdentifier, pageNewPropertyIdentifier);

                            // Position of the current distinct child; each copied control replaces
                            // the entry at that same position in the copied page's child
                            // collection. The page is added to the root only after all its
                            // controls have been swapped in.
                            var listIndex = 0;
                            foreach (var control in page.GetPropertyValue(ApTab.PropertyChildItems).Distinct())
                            {
                                var controlAp = control.ShallowClone();
                                // The control's new id is its type identifier with the View- and
                                // Model- prefixes dropped and lower-cased, plus a dash-free Guid.
                                // For example, a type identifier View-Button gives "button"
                                // followed by 32 hex digits.
                                var controlNewPropertyId = controlAp.Type.Identifier.Replace("View-", "")
                                                                .Replace("Model-", "")
                                                                .ToLower() + Guid.NewGuid().ToString().Replace("-", "");
                                // The variable is reused here for the control's unique identifier.
                                // The page's identifier was already stored above, so reusing it
                                // does not change the page.
                                pageNewPropertyIdentifier = controlAp.Owner.GetUniqueIdentifier(controlAp.Type, controlAp.GetPropertyValue(BaseContentClass.PropertyIdentifier));
                                controlAp.SetPropertyValue(ApBasic.PropertyId, controlNewPropertyId);
                                // The control's parent id is the copied page's new id from above,
                                // tying it to the copy rather than to the source page.
                                controlAp.SetPropertyValue(ApBasic.PropertyParentId,pageNewPropertyId);
                                controlAp.SetPropertyValue(ApControl.PropertyApParent,tabPage);
                                controlAp.SetPropertyValue(BaseContentClass.PropertyIdentifier, pageNewPropertyIdentifier);
                                ((ObjectRefCollectionDesignTimeProperty)tabPage.GetProperty(ApTab.PropertyChildItems)).ReplaceCollectionValue(listIndex, controlAp);
                                listIndex += 1;
                            }

                            ((ObjectRefCollectionDesignTimeProperty)apRoot.GetProperty(ApContent.PropertyItems))
                                .AddCollectionValue(tabPage);
                        }
                    }
                }

                // Runs for blank and copied projects alike. A null root from CreateObject skips
                // both naming and opening the editor.
                if (apRoot != null)
                {
                    apRoot.SetPropertyValue(BaseContentClass.PropertyDisplayName, this.newName);
                    // The identifier is derived from the new display name through the owner's
                    // GetUniqueIdentifier, not copied from the source.
                    var propertyIdentifier = apRoot.Owner.GetUniqueIdentifier(apRoot.Type, this.newName);
                    apRoot.SetPropertyValue(BaseContentClass.PropertyIdentifier, propertyIdentifier);
                    this.editorDocument.CreateEditor(apRoot, true);
                }

            }
        }

        protected override void UnExecuteCore()
        {
            // If no editor is open for the target device, undo does nothing and the snapshot
            // fields keep their previous contents.
            var viewModel = this.editorDocument.FindEditor(targetDeviceId);
            if (viewModel != null)
            {
                //进行持久化的存储与删除操作，便于撤销所做的操作
                persistentTypes.Clear();
                // Earlier snapshots are cleared first, so a repeated undo stores only the
                // project's current state.
                persistentObjects.Clear();
                var persistentModelWriter = new PersistentModelWriter(viewModel.Control.Spec.Owner,null);//此次仅获取persistentObject，不需要全路径名

                // The root is stored before any page or control, and the redo loop reads the
                // snapshots in this list order.
                persistentTypes.Add(viewModel.Control.Spec.Type);
                persistentObjects.Add(PersistentModelWriter.GetPersistentObject(viewModel.Control.Spec));

                for (var i = 0; i < viewModel.Pages.Count; i++)
                {
                    // The page's content object is looked up through the control manager by the
                    // page id held in the tree item.
                    var contentObject = viewModel.Control.ControlManager.GetApViewModelControl(viewModel.Pages[i].Id).Spec;
                    persistentTypes.Add(contentObject.Type);
                    persistentObjects.Add(PersistentModelWriter.GetPersistentObject(contentObject));

                    //获取pageControl
                    foreach (var control in contentObject.GetPropertyValue(ApTab.PropertyChildItems).Distinct())
                    {
                        persistentObjects.Add(PersistentModelWriter.GetPersistentObject(control));
                        persistentTypes.Add(control.Type);
                    }
                }

                // Pages are deleted from the last one back, so if deletion takes entries out of
                // Pages, the indices still to be visited remain valid.
                for (var i = viewModel.Pages.Count - 1; i >= 0; i--)
                {
                    var pageTreeItemViewModel = viewModel.Pages[i];
                    if (pageTreeItemViewModel != null)
                    {
                        viewModel.Control.ControlManager.DeleteTabPage(pageTreeItemViewModel.Id,true);
                    }
                }

                // The editor is closed only after its pages have been deleted.
                this.editorDocument.DeleteEditor(viewModel);

            }

        }
    }
}
