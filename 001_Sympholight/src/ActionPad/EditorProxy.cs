/*
 * Base class, exposed to COM, whose methods a hosted editor page calls. It answers the page's
 * queries about grid settings and control JSON and turns JSON sent by the page into lists of
 * per-control texts. It also forwards group-property display to the ControlManager and suggests
 * unique control names. Subclasses supply the mode-dependent handlers for creating, recording and
 * showing controls. The ControlManager and ApFactoryManager passed in are kept for later calls,
 * and the name component is taken from the manager's design-time content at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Base64 = System.Convert;
using Torverex.Content.ActionPad.Controls.ContentModel;
using ActiproSoftware.Text;
using Torverex.Content.Model;
using Torverex.Base.Data;
using Torverex.Content.ActionPad.Controls.ViewModel;
using Sympholight.Properties;
using Sympholight.ActionPad.Controls;
using Sympholight.Commands;

namespace Sympholight.ActionPad
{
    [ComVisible(true)]
    public abstract class EditorProxy
    {
        protected ControlManager _controlManager;
        protected ApFactoryManager _factoryManager;
        protected UniqueNameComponent _uniqueNameComponents;

        protected EditorProxy(ControlManager controlManager, ApFactoryManager factoryManager)
        {
            _controlManager = controlManager;
            _factoryManager = factoryManager;
            // The name component is read once here, so the ControlManager must already have its
            // design-time content when a proxy is built.
            _uniqueNameComponents = _controlManager.ControlDesignTimeContent.UniqueNameComponent;
        }

        #region Property
        public string ShowDebug(object msg)
        {
            string message = msg as string;
            if (message != null)
            {
                Trace.WriteLine(message);
            }

            // Always returns an empty string; only string messages are traced and other values are
            // ignored.
            return "";
        }

        public int GetGridWidth()
        {
            // Grid values are read from the application settings on each call, so a changed
            // setting is seen at the next call.
            return Settings.Default.GridWidth;
        }
        public int GetGridHeight()
        {
            return Settings.Default.GridHeight;
        }
        public bool GetIsSnapToGrid()
        {
            return Settings.Default.SnapToGrid;
        }
        public bool GetIsShowGrid()
        {
            return Settings.Default.ShowGrid;
        }

        public abstract string GetMode();
        public abstract string CreateProperty(object jsonText);
        public abstract string CreateTabPageProperty(object jsonText, object index);
        public abstract string TabOrderChanged(object newTabs);
        public abstract string ShowGroupProperty(object jsonObjs);
        public abstract string ShowProperty(object jsonTxt, object showTxt);
        public abstract string RecordCreateControl(object jsonText);
        public abstract string RecordModifyControls(object jsonObjs);
        public abstract string SetActiveTabId(object tabId);
        public abstract string ZoomUpdate(object percentage);

        public static List<string> GetJsonStrings(object jsonObjs)
        {
            Type objType = jsonObjs.GetType();
            // The argument is accessed by late binding: its Length property is read, then members
            // named by index, so any object exposing such members works.
            int length = (int)objType.InvokeMember("Length", System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public, null, jsonObjs, null);
            List<string> jsonStrs = new List<string>();
            if (length > 0)
            {
                for (int i = 0; i < length; i += 2)
                {
                    string str = (string)objType.InvokeMember(i.ToString(), System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public, null, jsonObjs, null);
                    jsonStrs.Add(str);
                }
            }
            return jsonStrs;
        }

        /// <summary>
        /// The controls the page passed: a JSON array text (each element kept as its own JSON text),
        /// the text of one control, or a script array (see <see cref="GetJsonStrings"/>); null for
        /// null.
        /// </summary>
        protected static List<string> JsonToControlLists(object jsonObjs)
        {
            if (jsonObjs == null) return null;
            // A non-string argument is treated as a script array and read by late binding instead
            // of being parsed.
            if (!(jsonObjs is string)) return GetJsonStrings(jsonObjs);
            var list = new List<string>();
            Deserialize(list, jsonObjs);
            return list;
        }

        /// <summary>
        /// Adds to <paramref name="list"/> each control of the JSON text: each element of an array,
        /// or the text itself for a single control.
        /// </summary>
        protected static void Deserialize(List<string> list, object jsonText)
        {
            var text = jsonText as string;
            if (string.IsNullOrWhiteSpace(text)) return;
            // JToken.Parse throws on text that is not valid JSON; null or blank text has already
            // returned, adding nothing.
            var token = Newtonsoft.Json.Linq.JToken.Parse(text);
            var array = token as Newtonsoft.Json.Linq.JArray;
            if (array == null)
            {
                list.Add(text);
                return;
            }
            foreach (var item in array)
            {
                // String elements are added as their unquoted value and other elements as compact
                // JSON; e.g. ["a",{"x":1}] adds a and {"x":1}.
                list.Add(item.Type == Newtonsoft.Json.Linq.JTokenType.String ? (string)item : item.ToString(Newtonsoft.Json.Formatting.None));
            }
        }

        /// <summary>
        /// A value the page returned as JSON text, as the list of its elements' texts (an empty list
        /// for no value).
        /// </summary>
        public static object FromWpfJson(object value)
        {
            var list = new List<string>();
            Deserialize(list, value);
            // A single non-array value yields a one-element list holding the original text.
            return list;
        }

        public void StartGroupProperty()
        {
            _controlManager.StartProperty();
        }
        public void AddGroupProperty(dynamic id)
        {
            _controlManager.ShowPropertyGroup(id);
        }
        public void StopGroupProperty()
        {
            _controlManager.StopProperty();
        }

        public string GetJsonData(dynamic id)
        {
            ApViewModel res = _controlManager.GetApViewModelControl(id);
            // An id with no view model yields an empty string rather than null.
            return res != null ? res.Json : "";
        }

        public abstract void StartRecordModifyControl();
        public abstract void NextRecordModifyControl(object id, object json);
        public abstract void StopRecordModifyControl();
        #endregion

        #region COM Methods
        public String GetUniqueIdentifier(String typeId, String baseName)
        {
            String result = "";
            ContentObjectType type = _factoryManager.GetContentObjectType(typeId);
            if (type == null)
            {
                // Types unknown to the factory manager get their name from the unique-name
                // component. When it hands back the base name itself, a name with 1 appended is
                // requested through ChangeName.
                result = _uniqueNameComponents.SuggestName(baseName, true);

                if (result == baseName)
                {
                    result = _uniqueNameComponents.ChangeName(result, baseName + "1");
                }
            }
            else
            {
                result = FindContentObjectName(type, baseName);
            }
            return result;
        }

        private String FindContentObjectName(ContentObjectType type, String baseName)
        {
            // Counting starts at the number of existing elements of the type's content class, at
            // least 1, and rises until no object has that identifier. E.g. with three buttons and
            // base Button it tries Button3, then Button4 if Button3 is taken. Lower free numbers
            // are not reused.
            int index = _controlManager.ControlDesignTimeContent.GetElementsByClass(type.ContentClass).Count;
            if (index == 0) { index = 1; }
            while (_controlManager.ControlDesignTimeContent.GetObjectByIdentifier(baseName + index.ToString()) != null)
            {
                index++;
            }
            return baseName + index.ToString();
        }
        #endregion
    }

}
