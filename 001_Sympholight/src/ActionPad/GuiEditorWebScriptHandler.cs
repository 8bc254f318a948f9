/*
 * Drives a browser-hosted GUI editor from .NET by calling named JavaScript functions in the page
 * loaded in a WPF WebBrowser. Control and tab page data are passed as JSON strings, along with ids
 * and flags. Each method wraps one InvokeScript call, or a Focus call, in a try/catch that writes
 * the exception message to Trace with an "[Error]" prefix and does not rethrow. Methods that
 * return a value fall back to a default when the call throws. The only state is the browser passed
 * in at construction, and every call goes to whatever page it currently holds.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Scripting.Compatibility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;

namespace Sympholight.ActionPad
{
    public class GuiEditorWebScriptHandler : IGuiEditorWebScriptHandler
    {
        /// <summary>
        /// Every script call is sent to the document in this browser; the class never creates or
        /// disposes it.
        /// </summary>
        private readonly WebBrowser _webBrowser;

        public GuiEditorWebScriptHandler(WebBrowser webBrowser)
        {
            _webBrowser = webBrowser;
        }

        /// <summary>
        /// Sends the control JSON and the target tab page id to createControlBySp. A failure is
        /// traced and not reported to the caller.
        /// </summary>
        public void Create(string json, string tabpageId)
        {
            try
            {
                _webBrowser.InvokeScript("createControlBySp", new object[] { json, tabpageId });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void Delete(string json, string tabpageId)
        {
            try
            {
                _webBrowser.InvokeScript("deleteControlBySp", new object[] { json, tabpageId });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void Update(string json, string tabpageId)
        {
            try
            {
                _webBrowser.InvokeScript("updateControlBySp", new object[] { json, tabpageId });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        /// <summary>
        /// gapX and gapY are passed through unchanged as the third and fourth script arguments.
        /// </summary>
        public string Paste(string json, string tabpageId, int gapX, int gapY)
        {
            // Declared dynamic so the script's result can be returned as a string without a cast.
            // If InvokeScript throws, this empty string is what comes back.
            dynamic retValue = string.Empty;
            try
            {
                retValue = _webBrowser.InvokeScript("pasteControlBySp", new object[] { json, tabpageId, gapX, gapY });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
            return retValue;
        }

        public List<string> GetSelectedControls()
        {
            try
            {
                // The raw script result goes to EditorProxy.FromWpfJson, and the outcome is cast
                // to List<string>. If either step throws, the catch traces it and the empty list
                // below is returned.
                dynamic retValue = _webBrowser.InvokeScript("getSelectedControls");
                return (List<string>)EditorProxy.FromWpfJson(retValue);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
            return new List<string>();
        }

        public bool TabpageExist(string tabpageId)
        {
            // Starts as "false" so that a thrown call yields false. A non-string result makes the
            // as-cast give null, which also compares unequal to "true". Only the exact lowercase
            // string "true" counts as existing.
            var retValue = "false";
            try
            {
                retValue = _webBrowser.InvokeScript("tabpageExist", new object[] { tabpageId }) as string;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }

            return retValue == "true";
        }

        /// <summary>
        /// Sends the tab page JSON together with the close-button and new-id flags to
        /// createTabpageItem.
        /// </summary>
        public void CreateTabPage(string json, bool bCloseButton, bool bNewId)
        {
            try
            {
                _webBrowser.InvokeScript("createTabpageItem", new object[] { json, bCloseButton, bNewId });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        /// <summary>
        /// Same script function as the overload above, but with defaultIndex appended as a fourth
        /// argument.
        /// </summary>
        public void CreateTabPage(string json, bool bCloseButton, bool bNewId, int defaultIndex)
        {
            try
            {
                _webBrowser.InvokeScript("createTabpageItem", new object[] { json, bCloseButton, bNewId, defaultIndex });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        /// <summary>
        /// Uses createDefaultTabpage, which takes only the close-button flag and no JSON.
        /// </summary>
        public void CreateTabPage(bool bCloseButton)
        {
            try
            {
                _webBrowser.InvokeScript("createDefaultTabpage", new object[] { bCloseButton });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void RemoveTabPage(string id, bool showConfirmMessage)
        {
            try
            {
                // showConfirmMessage is forwarded as-is, so the page decides what happens with it.
                _webBrowser.InvokeScript("removeTabpageItem", new object[] { id, showConfirmMessage });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void SetActiveTabPage(string id)
        {
            try
            {
                _webBrowser.InvokeScript("setActiveTabpage", new object[] { id });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public string GetActiveTabId()
        {
            string retValue = string.Empty;
            try
            {
                // The as-cast yields null when the result is not a string, so callers can get null
                // as well as the empty-string default.
                retValue = _webBrowser.InvokeScript("getActiveDataFlowTabId") as string;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
            return retValue;
        }

        public void Activated()
        {
            try
            {
                _webBrowser.InvokeScript("activated");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void UnselectAll()
        {
            try
            {
                _webBrowser.InvokeScript("unSelectAll");
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Error]{ex.Message}");
            }
        }

        public void SetSelectedControl(string json, string tabpageId)
        {
            try
            {
                _webBrowser.InvokeScript("setSelectedControls", new object[] { json, tabpageId });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Error]{ex.Message}");
            }
        }

        /// <summary>
        /// Same script function as the two-argument overload, but called with the JSON alone and no
        /// tab page id.
        /// </summary>
        public void SetSelectedControl(string json)
        {
            try
            {
                _webBrowser.InvokeScript("setSelectedControls", new object[] { json });
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[Error]{ex.Message}");
            }
        }

        /// <summary>
        /// Invokes any script function named by the caller, always with exactly two arguments. The
        /// result is returned as a string: empty if the call throws, null if the result is not a
        /// string.
        /// </summary>
        public string RunCustom(string funcName, object parameter1, object parameter2)
        {
            string retValue = string.Empty;
            try
            {
                retValue = _webBrowser.InvokeScript(funcName, new object[] { parameter1, parameter2 }) as string;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
            return retValue;
        }

        public void Focus()
        {
            try
            {
                // Gives keyboard focus to the browser control itself; no script is called.
                _webBrowser.Focus();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void ShowTabbar(bool show)
        {
            try
            {
                _webBrowser.InvokeScript("showTabbar", new object[] { show });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        /// <summary>
        /// Copies five background settings from spec into a new ApContentData and sends it to
        /// setTabbarSpec as JSON. The property reads happen before the try, so an exception there
        /// reaches the caller.
        /// </summary>
        public void SetTabbarBackground(DesignTimeContentObject spec)
        {
            // ApContentData is used only as the serialization shape; the page receives it as one
            // JSON string argument.
            var c = new ApContentData();
            c.SetBackground(spec.GetPropertyValue(ApContent.PropertyBackground));
            c.SetBackgroundImage(spec.GetPropertyValue(ApContent.PropertyBackgroundImage));
            c.BackgroundImageHAlignMode = spec.GetPropertyValue(ApContent.PropertyBackgroundImageHAlign);
            c.BackgroundImageVAlignMode = spec.GetPropertyValue(ApContent.PropertyBackgroundImageVAlign);
            c.BackgroundImageStyleMode = spec.GetPropertyValue(ApContent.PropertyBackgroundImageStyle);

            try
            {
                // JsonHelper.Serialize runs inside the try, so a serialization failure is traced
                // like a script failure.
                _webBrowser.InvokeScript("setTabbarSpec", new object[] { JsonHelper.Serialize(c) });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void ModeChanged()
        {
            try
            {
                _webBrowser.InvokeScript("modeChanged");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }

        public void UpdateSubscribedValueRequest(string name, string value)
        {
            try
            {
                // Forwards the subscribed value's name and its new value as two string arguments
                // to subscribedValueRequestChanged.
                _webBrowser.InvokeScript("subscribedValueRequestChanged", new object[] { name, value });
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Error]" + ex.Message);
            }
        }
    }
}
