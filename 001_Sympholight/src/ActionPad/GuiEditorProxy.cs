/*
 * Connects string and dynamic calls from the browser-side editor script to the control manager and
 * the undo/redo manager. Methods hand back strings ("", "True" or "False") so every call returns a
 * plain value to the script. Recording calls pass the device id kept in _Id, so each undo/redo
 * command is tagged with this editor's device. Several edits are recorded as bracketed sequences
 * (Start, then per-item calls, then Stop), and the caller must keep that order. ZoomUpdate is
 * re-raised as a .NET event for host-side listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Sympholight.ActionPad.Controls;
using Sympholight.Commands.ActionPad;
using System.Drawing.Design;
using Microsoft.Win32;
using Torverex.Content.Model;
using SympholightCore.ActionPad;
using Sympholight.Core;
using Newtonsoft.Json;
using Torverex.Content.ActionPad.Controls.ContentModel;

#pragma warning disable CS8601
namespace Sympholight.ActionPad
{
    /// <summary>
    /// ActionPadエディターのプロクシクラス
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public sealed partial class GuiEditorProxy : EditorProxy
    {
        /// <summary>
        /// ブラウザ側からの呼び出し公開
        /// </summary>
        private readonly GuiEditorConfiguration configuration__;

        /// <summary>
        /// Shared undo/redo store; every Record*, paste and drag/resize call below goes through it.
        /// </summary>
        private readonly GuiEditorUndoRedoManager undoRedoManager__;

        #region Event
        /// <summary>
        /// Set once from deviceId in the constructor and passed as the first argument of each
        /// undo/redo recording call.
        /// </summary>
        private Guid _Id;
        /// <summary>
        /// Raised only through ZoomUpdate, carrying the zoom percentage sent by the script.
        /// </summary>
        public event EventHandler<ZoomUpdateEventArgs> ZoomUpdateEventHandler;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="controlManager"></param>
        /// <param name="undoRedoManager"></param>
        /// <param name="guiEditorConfiguration"></param>
        /// <param name="guiEditorCore"></param>
        public GuiEditorProxy(Guid deviceId, ControlManager controlManager, GuiEditorUndoRedoManager undoRedoManager, GuiEditorConfiguration guiEditorConfiguration, GuiEditorCore guiEditorCore) : base(controlManager, guiEditorCore.ApFactoryManager)
        {
            // Assigned here as well as passed to the base constructor, so members below can use
            // the manager directly.
            _controlManager = controlManager;
            this.undoRedoManager__ = undoRedoManager;
            this.configuration__ = guiEditorConfiguration;
            _Id = deviceId;
        }

        #region Create Controls

        /// <summary>
        /// Undo/Redoに追加し、Pasteではないコントロールを生成する
        /// </summary>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public override string RecordCreateControl(dynamic jsonText)
        {

            //作成したコントロールは単体で作っても総数1つで動いているので、リスト化している。
            var stringList = new List<string>();
            // Deserialize fills stringList from jsonText; a single created control still becomes a
            // one-element list because the create command takes a list.
            Deserialize(stringList, jsonText);
            var createdcontrols = stringList;

            //Undo/Redoに追加
            undoRedoManager__.RecordCreateControlsCommand(_Id, createdcontrols);

            // Unlike RecordCreateControls, this records even when the list is empty.
            return "";
        }

        /// <summary>
        /// 生成したコントロールをUndo/Redoに記録する
        /// </summary>
        /// <param name="jsonObjs"></param>
        /// <returns></returns>
        public string RecordCreateControls(dynamic jsonObjs)
        {
            // Null or empty results skip recording, so no empty undo step is pushed.
            List<string> createdControlsList = JsonToControlLists(jsonObjs);

            //作成したコントロールがなければ何もしない。
            if (createdControlsList != null && (createdControlsList.Count > 0))
            {
                //Undo/Redoに追加
                undoRedoManager__.RecordCreateControlsCommand(_Id, createdControlsList);
            }

            return "";
        }
        #endregion
        #region Modify Control
        /// <summary>
        /// コントロール変更
        /// </summary>
        /// <param name="jsonObjs">変更前のJson</param>
        /// <returns></returns>
        public override string RecordModifyControls(dynamic jsonObjs)
        {
            // The null fourth argument below means there is no second list;
            // RecordModifyZIndexControls supplies one.
            List<string> createdControlsList = JsonToControlLists(jsonObjs);

            //作成したコントロールがなければ何もしない。
            if (createdControlsList != null && (createdControlsList.Count > 0))
            {
                //Undo/Redoに追加
                undoRedoManager__.RecordModifyControlsCommand(_Id, createdControlsList, null, _controlManager);
            }

            return "";
        }

        /// <summary>
        /// Records selected and non-selected controls together in one modify command, so one undo
        /// restores both sets.
        /// </summary>
        public string RecordModifyZIndexControls(dynamic selectedJsonObjs, dynamic normalJsonObjs)
        {
            // Neither list is checked for null or empty here; both are passed to the command as
            // returned.
            List<string> createdControlsList = JsonToControlLists(selectedJsonObjs);
            List<string> nomalControlsList = JsonToControlLists(normalJsonObjs);

            //Undo/Redoに追加
            undoRedoManager__.RecordModifyControlsCommand(_Id, createdControlsList, nomalControlsList, _controlManager);

            return "";
        }

        #endregion

        #region Paste

        /// <summary>
        /// Paste開始
        /// </summary>
        /// <returns></returns>
        public string StartPaste()
        {
            //undoredo処理開始
            undoRedoManager__.StartRecordPaste();

            // Expected order is StartPaste, then DoPaste, then StopPaste, so the paste is grouped
            // by the undo/redo manager.
            return "";
        }

        /// <summary>
        /// Paste実行
        /// </summary>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public string DoPaste(dynamic jsonText)
        {
            // jsonText is passed through as received, together with the device id.
            undoRedoManager__.ProcessRecordPaste(_Id, jsonText);

            return "";
        }

        /// <summary>
        /// Paste処理終了
        /// </summary>
        /// <returns></returns>
        public string StopPaste()
        {
            //undoredo処理停止
            undoRedoManager__.StopRecordPaste();

            // Closes the paste recording opened by StartPaste.
            return "";
        }

        #endregion

        #region undo/redo対応のコントロール更新可能メソッド
        /// <summary>
        /// start
        /// ドラッグ・リサイズ開始を登録
        /// </summary>
        public override void StartRecordModifyControl()
        {
            // Opens a drag/resize recording; NextRecordModifyControl adds controls and
            // StopRecordModifyControl closes it.
            undoRedoManager__.StartRecordModifyControl();
        }
        public override void NextRecordModifyControl(dynamic id, dynamic json)
        {
            // Each call hands one control id and its json, plus the control manager, to the open
            // recording.
            undoRedoManager__.NextRecordModifyControl(_Id, id, json, _controlManager);
        }
        /// <summary>
        /// end
        /// ドラッグ・リサイズ終了を登録
        /// </summary>
        public override void StopRecordModifyControl()
        {
            // Ends the recording started by StartRecordModifyControl.
            undoRedoManager__.StopRecordModifyControl();
        }
        #endregion

        /// <summary>
        /// プロパティの作成
        /// </summary>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public override string CreateProperty(dynamic jsonText)
        {
            // The bool result is turned into "True" or "False" for the script side.
            return _controlManager.CreateProperty(jsonText) ? "True" : "False";
        }

        /// <summary>
        /// プロパティの削除
        /// </summary>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public string RemoveProperty(dynamic jsonText)
        {
            // Same "True"/"False" mapping as CreateProperty.
            return _controlManager.RemoveProperty(jsonText) ? "True" : "False";
        }

        /// <summary>
        /// プロパティパネルにUIGroupのを表示
        /// </summary>
        /// <param name="jsonObjs"></param>
        /// <returns></returns>
        public override string ShowGroupProperty(dynamic jsonObjs)
        {
            //渡ってきたjsonオブジェクトのリストを作成する
            List<string> createdControlsList = JsonToControlLists(jsonObjs);
            //生成したコントロールがあればプロパティパネルに表示
            //※複数の項目をプロパティパネルにおいて共通項目を表示
            if (createdControlsList != null && (createdControlsList.Count > 0))
            {
                _controlManager.ShowProperty(createdControlsList);
            }
            return "";
        }

        /// <summary>
        /// プロパティパネルにプロパティの表示/非表示
        /// </summary>
        /// <param name="jsonTxt"></param>
        /// <param name="showTxt"></param>
        /// <returns></returns>
        public override string ShowProperty(dynamic jsonTxt, dynamic showTxt)
        {
            string jsonStr = jsonTxt as string;
            // Only the exact string "False" hides; "false", null or a non-string value (as string
            // yields null) all take the show branch.
            if (showTxt as string == "False")
            {//プロパティの非表示
                _controlManager.HideProperty(jsonStr);
            }
            else
            {//プロパティの表示
                // ShowProperty takes a list, so the single json is wrapped as a one-element list.
                var list = new List<string> { jsonStr };
                //プロパティパネルにプロパティの表示
                _controlManager.ShowProperty(list);
            }

            return "";
        }

        /// <summary>
        /// AP2.0の同化処理
        /// </summary>
        /// <param name="selectedJsonObjs"></param>
        /// <param name="diffTypeSelectedJsonObjs"></param>
        /// <returns></returns>
        public string Assimilation(dynamic selectedJsonObjs, dynamic diffTypeSelectedJsonObjs)
        {
            // The dialog opens only when at least one selected control converts.
            List<string> assiliateList = JsonToControlLists(selectedJsonObjs);
            if ((assiliateList != null) && (assiliateList.Count > 0))
            {
                // The second list is built only after the first passes its check and is passed on
                // even if null or empty.
                List<string> diffList = JsonToControlLists(diffTypeSelectedJsonObjs);
                _controlManager.ShowAssimilationDialog(assiliateList, diffList);
            };

            return "";
        }

        /// <summary>
        /// タブオーダ変更
        /// </summary>
        /// <param name="newTabs"></param>
        /// <returns></returns>
        public override string TabOrderChanged(dynamic newTabs)
        {
            string newTabsText = newTabs;
            // For example "a,b,c" gives three entries in the new tab order; an empty string gives
            // one empty entry.
            string[] newTabArray = newTabsText.Split(',');
            _controlManager.TabOrderChanged(newTabArray);
            return "";
        }

        /// <summary>
        /// Edit画面の表示
        /// ActionPad2
        /// </summary>
        /// <returns></returns>
        public string RunInBrowser()
        {
            // Launches the configured ActionPadUrl through Process.Start.
            Process.Start(configuration__.ActionPadUrl);
            return "";
        }

        /// <summary>
        /// Content Editorのモードを取得します。
        /// </summary>
        /// <returns></returns>
        public override string GetMode()
        {
            // IsEditable true maps to "Edit", false to "Run".
            return _controlManager.IsEditable ? "Edit" : "Run";
        }

        public String GetActionPad2Url()
        {
            return configuration__.ActionPadUrl;
        }

        public String OpenImageDialog()
        {
            var dialog = new OpenFileDialog();
            // FilterIndex 1 selects the image-only filter first.
            dialog.Filter = "Image Files|*.bmp;*.gif;*.jpg;*.jpeg;*.png|All Files|*.*";
            dialog.FilterIndex = 1;
            dialog.Multiselect = true;
            dialog.Title = "Open Image";
            // ShowDialog returns a nullable bool, so only an explicit true counts as a chosen
            // file.
            if (dialog.ShowDialog() == true)
            {
                // FileName holds the first selected file, so only that path is added even with
                // Multiselect on.
                var number = _controlManager.AddImageIntoMediaLibrary(dialog.FileName);
                // Path and library number joined by a tab, e.g. "C:\img\a.png" and 3 give
                // "C:\img\a.png\t3"; cancel returns "".
                return dialog.FileName + "\t" + number;
            }
            else
            {
                return "";
            }
        }

        public string GetRuntimeJson(dynamic id)
        {
            ApImpl runtime = _controlManager.GetRuntimeJson(id);
            // A missing runtime entry yields "" rather than null.
            return runtime != null ? runtime.Json : "";
        }

        /// <summary>
        /// 指定したIndexにTabPageを追加
        /// </summary>
        /// <param name="jsonText"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public override string CreateTabPageProperty(dynamic jsonText, dynamic index)
        {
            // Same "True"/"False" mapping as CreateProperty.
            return _controlManager.CreateTabPageProperty(jsonText, index) ? "True" : "False";
        }

        public string RecordRemoveTabPage(dynamic tabpageId, dynamic tabIndex)
        {
            // Records the removal of the tab page at tabIndex as an undo/redo command.
            undoRedoManager__.RecordRemoveTabPageCommand(_Id, tabpageId, tabIndex, _controlManager);

            // Returns "True" in every case; no result from the recording is checked.
            return "True";
        }

        public override string SetActiveTabId(dynamic tabId)
        {
            // Passes tabId to the control manager and returns "".
            _controlManager.SetActiveTabId(tabId);
            return "";
        }

        public override string ZoomUpdate(dynamic percentage)
        {
            // The dynamic percentage is bound to the int parameter at run time.
            this.OnZoomEventHandler(percentage);

            return "";
        }

        private void OnZoomEventHandler(int percentage)
        {
            // The null-conditional call makes a zoom update with no subscribers a no-op.
            ZoomUpdateEventHandler?.Invoke(this, new ZoomUpdateEventArgs(percentage));
        }

        public void BuildSubscribeRequest(dynamic key)
        {
            // Passes key to the control manager to build a subscribe request.
            _controlManager.BuildSubscribeRequest(key);
        }

        public void UnsubscribeAllRequest()
        {
            // Drops every subscription the control manager holds.
            _controlManager.UnsubscribeAll();
        }

        public void SetRuntimeProperty(dynamic key, dynamic value)
        {
            var keyStr = (string)key;
            // Key is tab-separated: action id GUID, then property identifier, then at least one
            // more field, e.g. "<guid>\tColor\tx".
            var values = keyStr.Split('\t');
            // Fewer than three fields return silently without changing anything.
            if (values.Length < 3)
                return;
            Guid actionId;
            // A first field that is not a GUID also returns silently.
            if (!Guid.TryParse(values[0], out actionId))
                return;
            // A missing instance or property leaves runtimeProperty null, so nothing is set.
            var runtimeProperty = _controlManager.ControlRuntimeContent.GetInstance(actionId)?.FindPropertyByIdentifier(values[1]);
            if (runtimeProperty != null)
            {
                // value is stored as received, with no conversion here.
                runtimeProperty.Value = value;
            }
            
        }
    }
}
