/*
 * Wraps a command manager so that editor actions on a device's controls, tab pages and projects
 * become recorded, undoable commands. Each Record method turns the editor's JSON strings into one
 * or more command objects and hands them to the manager. Multi-step operations are grouped inside
 * a using-scoped transaction. Two Start/Stop pairs instead keep a transaction open in a field
 * across calls, with ProcessRecordPaste or NextRecordModifyControl recording in between. Undo,
 * Redo and most Record methods catch exceptions and only log them. The manager's CollectionChanged
 * is re-raised with this object as sender.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Sympholight.ActionPad;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Commands.Transaction;
using Log = log4net.LogManager;

namespace Sympholight.Commands.ActionPad
{
    public sealed class GuiEditorUndoRedoManager
    {
        private readonly ICommandManager commandManager;
        private readonly CommandManager.FocusDelegate focus;
        /// <summary>
        /// Holds the transaction opened by StartRecordPaste or StartRecordModifyControl until the
        /// matching Stop call. Both pairs share this one field.
        /// </summary>
        private ITransaction transaction;
        private readonly log4net.ILog log = Log.GetLogger("Torverex.OldRenderEngine", "Torverex.OldRenderEngine.GuiEditorUndoRedoManager");
        /// <summary>
        /// Backing delegate for the public CollectionChanged event; listeners are added and removed
        /// through the lock-free accessors below.
        /// </summary>
        private EventHandler onRedoStackChanged;
        private readonly IEditorDocument editorDocument;

        /// <summary>
        /// 初始化命令堆栈管理器类的新实例。
        /// </summary>
        /// <param name="undoRedoManager"></param>
        public GuiEditorUndoRedoManager(IEditorDocument editorDocument, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
        {
            this.commandManager = undoRedoManager;
            this.focus = focus;
            this.editorDocument = editorDocument;
            // From construction on, every change the wrapped manager reports is passed on to this
            // object's own listeners.
            this.commandManager.CollectionChanged += RaiseCollectionChanged;
        }

        /// <summary>
        /// 当收藏集发生变更时发生。
        /// </summary>
        public event EventHandler CollectionChanged
        {
            // Lock-free add: read the current delegate, try to swap in the combined one, and retry
            // if another thread changed the field in between, so concurrent subscriptions are not
            // lost.
            add { EventHandler handler = this.onRedoStackChanged; EventHandler comparand; do { comparand = handler; handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onRedoStackChanged, comparand + value, comparand); } while (handler != comparand); }
            // The same retry loop for removal, using delegate subtraction.
            remove { EventHandler handler = this.onRedoStackChanged; EventHandler comparand; do { comparand = handler; handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.onRedoStackChanged, comparand - value, comparand); } while (handler != comparand); }
        }

        /// <summary>
        /// 获取当前是否可以执行撤消操作。
        /// </summary>
        public bool CanUndo => this.commandManager.CanUndo;

        /// <summary>
        /// 获取当前是否可以执行重做操作。
        /// </summary>
        public bool CanRedo => this.commandManager.CanRedo;

        private void RaiseCollectionChanged()
        {
            // The null-conditional reads the field once, so a listener removed on another thread
            // cannot cause a call on null. With no listeners, nothing happens.
            this.onRedoStackChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handler attached to the wrapped manager's event. The original sender is dropped and this
        /// object is reported instead.
        /// </summary>
        private void RaiseCollectionChanged(object sender, EventArgs e)
        {
            RaiseCollectionChanged();
        }

        /// <summary>
        /// 执行撤消操作。
        /// </summary>
        public void Undo()
        {
            try
            {
                // An exception from a command is logged and swallowed, so callers learn nothing of
                // the failure from this method.
                this.commandManager.Undo();
            }
            catch (Exception e)
            {
                log.Error("Undo failed. ", e);
            }
        }

        /// <summary>
        /// 执行重做操作。
        /// </summary>
        public void Redo()
        {
            try
            {
                this.commandManager.Redo();
            }
            catch (Exception e)
            {
                log.Error("Redo failed. ", e);
            }
        }

        /// <summary>
        /// Copy&Paste控件命令
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="tabId"></param>
        /// <param name="numOfCopies"></param>
        /// <param name="gridWidth"></param>
        /// <param name="gridHeight"></param>
        /// <param name="sourceIdsForCopy"></param>
        /// <param name="lastOffsetX"></param>
        /// <param name="lastOffsetY"></param>
        public void RecordCopyPasteControlsCommand(Guid deviceId, string tabId, int numOfCopies, int gridWidth, int gridHeight, List<string> sourceIdsForCopy, int lastOffsetX, int lastOffsetY)
        {
            try
            {
                // The same device id is passed as both source and target, so the copies land on
                // the device they came from.
                this.commandManager.RecordCommand(new CopyPasteControlsCommand(this.editorDocument, deviceId, deviceId, tabId, numOfCopies, gridWidth, gridHeight, sourceIdsForCopy, lastOffsetX, lastOffsetY, this.focus));
            }
            catch (Exception e)
            {
                log.Error("RecordCopyPasteControlsCommand failed. ", e);
            }
        }

        /// <summary>
        /// 添加控件命令
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="listJson"></param>
        public void RecordCreateControlsCommand(Guid deviceId, List<string> listJson)
        {
            // After the loop, apData holds the last parsed item, and its ParentID becomes the
            // parent for the whole batch. For three controls, the third one's ParentID is used.
            ApBaseData apData = null;
            var parentId = "";
            var dic = new Dictionary<string, string>();
            foreach (var json in listJson)
            {
                apData = JsonHelper.Deserialize<ApBaseData>(json);
                // Each control's JSON is keyed by its ID. Dictionary.Add throws on a repeated ID,
                // and because this parsing sits outside the try block, that exception and any from
                // deserialization reach the caller.
                dic.Add(apData.ID, json);
            }

            // With an empty list, apData stays null, parentId stays empty, and a command with an
            // empty dictionary is still recorded.
            if (apData != null)
            {
                parentId = apData.ParentID;
            }

            try
            {
                this.commandManager.RecordCommand(new CreateControlsCommand(this.editorDocument, deviceId, dic, parentId, this.focus));

            }
            catch (Exception e)
            {
                log.Error("RecordCreateControlsCommand failed. ", e);
            }
        }

        /// <summary>
        /// 删除控件命令
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="listJson"></param>
        public void RecordRemoveControlsCommand(Guid deviceId, List<string> listJson)
        {
            // An empty list records nothing. Otherwise the first item's ParentID is taken as the
            // tab page for all of them.
            if (listJson.Count > 0)
            {
                var apData = JsonHelper.Deserialize<ApBaseData>(listJson[0]);
                try
                {
                    this.commandManager.RecordCommand(new RemoveControlsCommand(this.editorDocument, deviceId, listJson, apData.ParentID, this.focus));

                }
                catch (Exception e)
                {
                    log.Error("RecordRemoveControlsCommand failed. ", e);
                }
            }
        }

        /// <summary>
        /// 添加页面，包含页面及页面上控件
        /// </summary>
        /// <param name="sourceDeviceId"></param>
        /// <param name="targetDeviceId"></param>
        /// <param name="sourcePageJson"></param>
        /// <param name="sourcePageControlJsons"></param>
        public void RecordCreateTabPageCommand(Guid sourceDeviceId, Guid targetDeviceId, string sourcePageJson, List<string> sourcePageControlJsons)
        {
            try
            {
                // Page creation and the control paste are recorded inside one transaction,
                // disposed when the block ends, so the two steps are grouped.
                using (this.commandManager.CreateTransaction("Record Create TabPage Command", "Record Create TabPage Command"))
                {
                    this.commandManager.RecordCommand(new CreateTabPageCommand(this.editorDocument, targetDeviceId, sourcePageJson, this.focus));
                    // A null or empty control list records only the page creation.
                    if (sourcePageControlJsons != null && sourcePageControlJsons.Count > 0)
                    {
                        // Only the control IDs are passed on. In the argument order used by
                        // RecordCopyPasteControlsCommand, the paste below passes a null tab id,
                        // one copy, grid width 1, grid height 100 and zero offsets, copying from
                        // the source device to the target device.
                        var list = new List<string>();
                        foreach (var json in sourcePageControlJsons)
                        {
                            var apData = JsonHelper.Deserialize<ApBaseData>(json);
                            list.Add(apData.ID);
                        }

                        //Paste
                        this.commandManager.RecordCommand(new CopyPasteControlsCommand(this.editorDocument, sourceDeviceId, targetDeviceId, null, 1, 1, 100, list, 0, 0, this.focus));
                    }

                }

            }
            catch (Exception e)
            {
                log.Error("RecordCreateTabPageCommand failed. ", e);
            }
        }

        /// <summary>
        /// 删除页面，包含页面及页面上控件
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="tabpageId"></param>
        /// <param name="index"></param>
        /// <param name="controlManager"></param>
        public void RecordRemoveTabPageCommand(Guid deviceId, string tabpageId, int index, ControlManager controlManager)
        {
            try
            {
                // The page's children are copied into a new list, so the recorded command keeps
                // its own list. The page JSON is read while the page still exists and is handed,
                // with its index, to the removal command.
                using (this.commandManager.CreateTransaction("Record Remove TabPage Command", "Record Remove TabPage Command"))
                {
                    //Remove page controls
                    var listPageControlJsons = new List<string>(controlManager.GetChildItems(tabpageId));
                    // Controls are removed before the page, because RemoveControlsCommand only
                    // runs while its tab page exists. A page with no controls records only the
                    // page removal.
                    if (listPageControlJsons.Count > 0)
                    {
                        this.commandManager.RecordCommand(new RemoveControlsCommand(this.editorDocument, deviceId, listPageControlJsons, tabpageId, this.focus));
                    }
                    //Remove Tabpage
                    this.commandManager.RecordCommand(new RemoveTabPageCommand(this.editorDocument, deviceId, tabpageId, controlManager.GetActiveTabJson(tabpageId), index, this.focus));

                }

            }
            catch (Exception e)
            {
                log.Error("RecordRemoveControlsCommand failed. ", e);
            }
        }

        /// <summary>
        /// 移动页面，包括页面及页面上控件
        /// </summary>
        /// <param name="sourcePages"></param>
        /// <param name="targetDeviceId"></param>
        public void RecordMoveTabPagesCommand(List<PageTreeItemViewModel> sourcePages, Guid targetDeviceId)
        {
            try
            {
                using (this.commandManager.CreateTransaction("Record Move TabPage Command", "Record Move TabPage Command"))
                {
                    // Each page is moved in four recorded steps: create it on the target, paste
                    // its controls there, remove the controls from the source, then remove the
                    // source page. All pages share the one transaction.
                    foreach (var p in sourcePages)
                    {
                        // Pages that are null or have no parent editor are skipped.
                        var sourceGuiEditorTreeItemViewModel = p?.Parent;
                        if (sourceGuiEditorTreeItemViewModel != null)
                        {
                            //源信息
                            var sourceDeviceId = sourceGuiEditorTreeItemViewModel.Control.Spec.ID;
                            var sourcePageId = p.Id;
                            var sourcePageJson = sourceGuiEditorTreeItemViewModel.Control.ControlManager.GetActiveTabJson(sourcePageId);
                            var sourcePageControlJsons = sourceGuiEditorTreeItemViewModel.Control.ControlManager.GetChildItems(sourcePageId);
                            // Stays null when the source page reports no child list, which also
                            // skips the control removal below.
                            List<string> listPageControlJsons = null;

                            //Create New page
                            this.commandManager.RecordCommand(new CreateTabPageCommand(this.editorDocument, targetDeviceId, sourcePageJson, this.focus));
                            if (sourcePageControlJsons != null)
                            {
                                var list = new List<string>();
                                foreach (var sourcePageControlJson in sourcePageControlJsons)
                                {
                                    var apData = JsonHelper.Deserialize<ApBaseData>(sourcePageControlJson);
                                    list.Add(apData.ID);
                                }
                                // A separate copy of the child JSONs is kept for the removal
                                // command.
                                listPageControlJsons = new List<string>(sourcePageControlJsons);

                                //Paste
                                this.commandManager.RecordCommand(new CopyPasteControlsCommand(this.editorDocument, sourceDeviceId, targetDeviceId, null, 1, 1, 100, list, 0, 0, this.focus));
                            }

                            //Remove page controls
                            var index = sourceGuiEditorTreeItemViewModel.Pages.IndexOf(p);
                            // The page's index was read just above, before its removal is
                            // recorded; IndexOf gives -1 if the page is not in its parent's list.
                            // Control removal is skipped when the page had no children.
                            if (listPageControlJsons != null && listPageControlJsons.Count > 0)
                            {
                                this.commandManager.RecordCommand(new RemoveControlsCommand(this.editorDocument, sourceDeviceId, listPageControlJsons, sourcePageId, this.focus));
                            }
                            //Remove Tabpage
                            this.commandManager.RecordCommand(new RemoveTabPageCommand(this.editorDocument, sourceDeviceId, sourcePageId, sourcePageJson, index, this.focus));

                        }
                    }

                    // Recorded once, after all pages, for the target device.
                    this.commandManager.RecordCommand(new SelectTabPageCommand(this.editorDocument, targetDeviceId, null, this.focus));
                }

            }
            catch (Exception e)
            {
                log.Error("RecordMoveTabPageCommand failed. ", e);
            }
        }

        /// <summary>
        /// 修改多个控件(如果选中多个控件，只要属性变更就一起记录)
        /// </summary> 
        /// <param name="deviceId"></param>
        /// <param name="listSelectedJson"></param>
        /// <param name="listNormalJson"></param>
        /// <param name="controlManager"></param>
        public void RecordModifyControlsCommand(Guid deviceId, List<string> listSelectedJson, List<string> listNormalJson, ControlManager controlManager)
        {
            try
            {
                using (this.commandManager.CreateTransaction("Record Modify Control Command", "Record Modify Control Command"))
                {
                    // Each JSON is a control's new state, and the old state is taken from the
                    // matching view model's current Json. Controls the manager cannot find are
                    // skipped, and a null list is skipped entirely.
                    if (listSelectedJson != null)
                    {
                        for (var i = 0; i < listSelectedJson.Count; i++)
                        {
                            var apData = JsonHelper.Deserialize<ApBaseData>(listSelectedJson[i]);
                            var viewModel = controlManager.GetApViewModelControl(apData.ID);
                            if (viewModel != null)
                            {
                                this.commandManager.RecordCommand(new ModifyControlCommand(this.editorDocument, deviceId, viewModel.Json, listSelectedJson[i], this.focus));
                            }
                        }
                    }

                    // Normal controls are recorded after the selected ones, in the same
                    // transaction.
                    if (listNormalJson != null)
                    {
                        for (var i = 0; i < listNormalJson.Count; i++)
                        {
                            var apData = JsonHelper.Deserialize<ApBaseData>(listNormalJson[i]);
                            var viewModel = controlManager.GetApViewModelControl(apData.ID);
                            if (viewModel != null)
                            {
                                this.commandManager.RecordCommand(new ModifyControlCommand(this.editorDocument, deviceId, viewModel.Json, listNormalJson[i], this.focus));
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("RecordModifyControlCommand failed. ", e);
            }
        }

        /// <summary>
        /// 创建设备工程
        /// </summary>
        /// <param name="editorDocument"></param>
        /// <param name="designTimeContent"></param>
        /// <param name="sourceDeviceId"></param>
        /// <param name="targetDeviceId"></param>
        /// <param name="newName"></param>
        public void RecordCreateDeviceProjectCommand(IEditorDocument editorDocument, DesignTimeContent designTimeContent, Guid sourceDeviceId, Guid targetDeviceId, string newName)
        {
            try
            {
                using (this.commandManager.CreateTransaction("Record CreateDeviceProject Command", "Record CreateDeviceProject Command"))
                {
                    // Uses the editor document passed in, not the one this manager was built with.
                    this.commandManager.RecordCommand(new CreateDeviceProjectCommand(editorDocument, designTimeContent, sourceDeviceId, targetDeviceId, newName, this.focus));
                }

            }
            catch (Exception e)
            {
                log.Error("RecordCreateDeviceProjectCommand failed. ", e);
            }
        }

        /// <summary>
        /// 删除设备工程
        /// </summary>
        /// <param name="editorDocument"></param>
        /// <param name="rootViewModel"></param>
        /// <param name="viewModel"></param>
        public void RecordRemoveDeviceProjectCommand(IEditorDocument editorDocument, GuiEditorsListViewModel rootViewModel, GuiEditorTreeItemViewModel viewModel)
        {
            try
            {
                using (this.commandManager.CreateTransaction("Record RemoveDeviceProject Command", "Record RemoveDeviceProject Command"))
                {
                    // Records the project's id, its name and its position in the root list.
                    // IndexOf gives -1 if the item is not in that list.
                    this.commandManager.RecordCommand(new RemoveDeviceProjectCommand(editorDocument, viewModel.Control.Spec.ID, viewModel.Name, rootViewModel.Items.IndexOf(viewModel), this.focus));
                }
            }
            catch (Exception e)
            {
                log.Error("RecordCreateDeviceProjectCommand failed. ", e);
            }
        }

        /// <summary>
        /// 添加控件批量添加特定操作
        /// </summary>
        public void StartRecordPaste()
        {
            // Opened here but closed only by StopRecordPaste. Calling this again before Stop
            // replaces the held transaction without committing it.
            this.transaction = this.commandManager.CreateTransaction("Record Paste Command", "Record Paste Command");
        }

        /// <summary>
        /// 添加控件批量添加特定操作
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="json"></param>
        public void ProcessRecordPaste(Guid deviceId, string json)
        {
            // Each pasted control is recorded as its own create command, grouped by the
            // transaction that Start opened.
            var list = new List<string>() { json };
            RecordCreateControlsCommand(deviceId, list);
        }

        /// <summary>
        /// 添加控件批量添加特定操作
        /// </summary>
        public void StopRecordPaste()
        {
            try
            {
                // Calling Stop without a Start does nothing. A failed commit is logged, and the
                // field is cleared either way, so a second Stop is a no-op.
                this.transaction?.Commit();
            }
            catch (Exception e)
            {
                log.Error("StopRecordPaste failed. ", e);
            }

            this.transaction = null;
        }

        /// <summary>
        /// 修改控件批量修改特定操作
        /// </summary>
        public void StartRecordModifyControl()
        {
            // Shares the transaction field with the paste pair, so the two batches must not
            // overlap.
            this.transaction = this.commandManager.CreateTransaction("Record Modify Control Command", "Record Modify Control Command");
        }

        /// <summary>
        /// 修改控件批量修改特定操作
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="id"></param>
        /// <param name="json"></param>
        /// <param name="controlManager"></param>
        public void NextRecordModifyControl(Guid deviceId, string id, string json, ControlManager controlManager)
        {
            // The old state is the view model's Json at call time, so this must be called before
            // the new JSON is applied to the control if undo is to restore the earlier state.
            // Unknown ids are skipped.
            var viewModel = controlManager.GetApViewModelControl(id);
            if (viewModel != null)
            {
                this.commandManager.RecordCommand(new ModifyControlCommand(this.editorDocument, deviceId, viewModel.Json, json, this.focus));
            }
        }

        /// <summary>
        /// 修改控件批量修改特定操作
        /// </summary>
        public void StopRecordModifyControl()
        {
            try
            {
                this.transaction?.Commit();
            }
            catch (Exception e)
            {
                log.Error("StopRecordModifyControl failed. ", e);
            }
            // Cleared even when Commit throws.
            this.transaction = null;
        }
    }
}
