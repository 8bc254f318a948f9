namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;



internal sealed class ShowDataResponse
{
    static private string s_version;

    private string _activeContent;
    private readonly Dictionary<string, string> _replaceMap;
    private readonly RuntimeContent _rtContent;

    /// <summary>
    /// Creates the data response for the runtime content.
    /// </summary>
    /// <param name="rtContent">Runtime Content for the show project.</param>
    public ShowDataResponse(RuntimeContent rtContent)
    {
        _activeContent = "";
        _replaceMap = new Dictionary<string, string>();
        _rtContent = rtContent;
    }

    public void Prepare(bool isActive, int index)
    {
        // get show content
        SelectActiveContent(isActive, index);

        // build the replace map
        BuildReplaceMap();
    }

    /// <summary>
    /// Selects the active content.
    /// </summary>
    /// <param name="isActive">The Active UI should be displayed (overrides name).</param>
    /// <param name="index">The active UI index (0 is first), used if isActive is false.</param>
    private void SelectActiveContent(bool isActive, int index)
    {
        // Reset first so that a show with no matching content, or an index out of range, yields an
        // empty string and not the previous request's content.
        _activeContent = "";        // no active tabs

        List<RuntimeContentObject> content = _rtContent.GetAllInstances(ApContent.Class);
        if (isActive)
        {
            // get the active UI
            foreach (RuntimeContentObject contentObject in content)
            {
                // Only the first content object flagged active is used; any later active ones are
                // ignored.
                if (contentObject.Type == ApContent.Type && contentObject.GetPropertyValue(ApContent.PropertyActive))
                {
                    _activeContent = contentObject.GetPropertyValue(ApContent.PropertyHtml);
                    break;
                }
            }
        }
        else if (index >= 0 && index < content.Count)
        {
            // Index 0 is the first content object; a negative or too-large index leaves the
            // content empty.
            _activeContent = content[index].GetPropertyValue(ApContent.PropertyHtml);
        }
    }

    /// <summary>
    /// Build the replace map and ready for GetResponse().
    /// </summary>
    private void BuildReplaceMap()
    {
        // Cleared on every call because the map is reused across requests; otherwise "fileN" keys
        // from a show with more content objects would survive a reload.
        _replaceMap.Clear();

        _replaceMap["show"] = SerializeShow();

        // content
        List<RuntimeContentObject> runtimeContent = _rtContent.GetAllInstances(ApContent.Class);
        for (var count = 0; count < runtimeContent.Count; count++)
        {
            // One key per content object in list order: with three objects the keys are file0,
            // file1 and file2.
            _replaceMap[string.Format("file{0}", count)] = SerializeItems(runtimeContent[count].GetPropertyValue(ApContent.PropertyItems));
        }

        // version
        _replaceMap["version"] = string.Format("{0}", Assembly.GetExecutingAssembly().GetName().Version);
    }

    private string SerializeShow()
    {
        // returns a JSON array of the content 0 .. N
        List<RuntimeContentObject> runtimeContent = _rtContent.GetAllInstances(ApContent.Class);
        // The size is written before the entries so a client can read the count first; with two
        // objects it starts as {"size":2.
        string val = string.Format("{{\"size\":{0}", runtimeContent.Count);
        for (var count = 0; count < runtimeContent.Count; count++)
        {
            // Display names are percent-escaped so a quote or comma in a name cannot break the
            // string; the id is the list position, not a stored ID.
            val += string.Format(",{{\"name\":\"{0}\",\"id\":\"{1}\"}}",
                Uri.EscapeDataString(runtimeContent[count].GetPropertyValue(BaseContentClass.PropertyDisplayName)),
                count);
        }
        return val + "}";
    }

    /// <summary>
    /// Returns the serialized representation of the tabs page.
    /// </summary>
    private string SerializeItems(IList<RuntimeContentObject> items)
    {
        // returns a JSON array of the content 0 .. N
        string val = string.Format("{{\"size\":{0}", items.Count);
        for (var count = 0; count < items.Count; count++)
        {
            // Tab text and ID are percent-escaped for the same reason as the show names.
            val = val + ",{\"name\":\"" + Uri.EscapeDataString(items[count].GetPropertyValue(ApTab.PropertyText)) + "\",\"id\":\"" +
                Uri.EscapeDataString(items[count].GetPropertyValue(ApBasic.PropertyId)) + "\"}";
        }
        return val + "}";
    }

    /// <summary>
    /// Returns the serialized file section.
    /// </summary>
    private string SerializeFile()
    {
        // Doubled braces are literal braces in string.Format; only {0}, {1} and {2} are filled in.
        return string.Format("{{\"file\":{{{0},{1},{2}}}}}",
            SerializeReplaceMap(),      // replace map
            SerializeActiveContent(),   // active content
            SerializeVersion());        // version gateway
    }

    /// <summary>
    /// Serializes the replacement map.
    /// </summary>
    private string SerializeReplaceMap()
    {
        var val = "\"replaceMap\":{";
        foreach (KeyValuePair<string, string> replacement in _replaceMap)
            val += string.Format("\"{0}\":\"{1}\",", replacement.Key, HttpUtility.JavaScriptStringEncode(replacement.Value));
        return val.TrimEnd(',') + "}";
    }

    /// <summary>
    /// Returns the fixed active content section.
    /// </summary>
    private string SerializeActiveContent()
    {
        return "\"activeContent\":\"\"";
    }

    /// <summary>
    /// Returns the fixed version section for gateway JavaScript.
    /// </summary>
    private string SerializeVersion()
    {
        return "\"version\":\"\"";
    }

    private string SerializeApp()
    {
        // The active content HTML is URI-escaped so its quotes and line breaks stay inside the
        // "app" string value.
        return ",\"app\":\"" + Uri.EscapeUriString(_activeContent) + "\"";
    }

    /// <summary>
    /// Returns the serialized data.
    /// </summary>
    public string GetResponse()
    {
        // Prepare must run before this call; otherwise the map and active content are still empty
        // or left over from the last Prepare.
        return "{\"show\":" + SerializeFile() + SerializeApp() + "}";
    }
}
