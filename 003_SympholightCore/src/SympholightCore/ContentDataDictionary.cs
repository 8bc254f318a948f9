/*
 * Builds the touch interface index page from RuntimeContent. GetActivateHtml picks one content
 * object's HTML (the first active one, or one by position) into m_htmlData and rebuilds m_textData
 * with a screen list, one item list per content object, and a version string. GetIndexFile then
 * writes every text entry as a meta tag in the head and the HTML into a data-html attribute in the
 * body. State persists between calls, so GetIndexFile always reflects the last GetActivateHtml.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore
{
    sealed class ContentDataDictionary
    {
        private static string s_cacheEncoding;
        private string m_htmlData;
        private readonly Dictionary<string, string> m_textData;
        private readonly RuntimeContent m_ContentData;

        public ContentDataDictionary(RuntimeContent contentData)
        {
            this.m_htmlData = "";
            this.m_textData = new Dictionary<string, string>();
            this.m_ContentData = contentData;
        }

        public void GetActivateHtml(bool isActivateByIndex, int index)
        {
            this.GetContentHtml(isActivateByIndex, index);
            this.InitTextData();
        }

        /// <summary>
        /// Selection matches CmsHandler.GetActiveScreenIndex; the HTML stays empty when no object
        /// is active or the index is out of range.
        /// </summary>
        private void GetContentHtml(bool isActivateByIndex, int index)
        {
            this.m_htmlData = "";
            List<RuntimeContentObject> apList = m_ContentData.GetAllInstances(ApContent.Class);
            if (isActivateByIndex)
            {
                foreach (var appObj in apList)
                {
                    if (appObj.Type == ApContent.Type && appObj.GetPropertyValue(ApContent.PropertyActive))
                    {
                        this.m_htmlData = appObj.GetPropertyValue(ApContent.PropertyHtml);
                        break;
                    }
                }
            }
            else
            {
                if (index >= 0 && index < apList.Count)
                {
                    this.m_htmlData = apList[index].GetPropertyValue(ApContent.PropertyHtml);
                }
            }
        }

        private void InitTextData()
        {
            // Cleared first, so Page keys left over from an earlier, longer content list do not
            // survive.
            this.m_textData.Clear();
            //Screens
            this.m_textData["Screens"] = this.GetScreenPageInfo();

            List<RuntimeContentObject> apList = m_ContentData.GetAllInstances(ApContent.Class);

            for (int i = 0; i < apList.Count; i++)
            {
                // Keys are Page0, Page1, and so on, in the same order GetAllInstances returns the
                // content objects.
                this.m_textData[string.Format("Page{0}", i)] = this.GetPageInfo(apList[i].GetPropertyValue(ApContent.PropertyItems));
            }
            this.m_textData["Version"] = string.Format("ActionPad+ v{0}", Assembly.GetExecutingAssembly().GetName().Version);
        }

        private string GetScreenPageInfo()
        {
            List<RuntimeContentObject> apList = m_ContentData.GetAllInstances(ApContent.Class);           
            // Starts with the count, then appends one object per screen. Two screens named "A" and
            // "B" give [2,{"Desc":"A","Index":0},{"Desc":"B","Index":1}
            string jsonScreens = string.Format("[{0}", apList.Count);
            for (int i = 0; i < apList.Count; i++)
            {
                // Display names are percent-encoded, so spaces and quotes become %20 and %22
                // inside the JSON string.
                jsonScreens += string.Format(",{{\"Desc\":\"{0}\",\"Index\":{1}}}", Uri.EscapeDataString(apList[i].GetPropertyValue(BaseContentClass.PropertyDisplayName)), i);
            }
            return jsonScreens;
        }

        private string GetPageInfo(IList<RuntimeContentObject> itemData)
        {
            string jsonPage = string.Format("[{0}", itemData.Count);
            for (int i = 0; i < itemData.Count; i++)
            {
                // Each item adds its text and its id, both percent-encoded in the same way as
                // screen names.
                jsonPage = jsonPage + ",{\"Text\":\"" + Uri.EscapeDataString(itemData[i].GetPropertyValue(ApTab.PropertyText)) + "\",\"UniqueID\":\"" + Uri.EscapeDataString(itemData[i].GetPropertyValue(ApBasic.PropertyId)) + "\"}";
            }
            return jsonPage;
        }

        #region The structure for the index file.
        private string GetIndexHead()
        {
            return "<head>" + this.GetTextDataHeader() + this.GetStyleSheets() + this.GetScripts() + "</head>";
        }

        private string GetTextDataHeader()
        {
            string header = "<meta charset =\"UTF-8\"><title>ActionPad+ Touch Interface</title>";
            foreach (KeyValuePair<string, string> entry in this.m_textData)
            {
                // Each value is placed inside a single-quoted content attribute, after the fixed
                // charset and title tags.
                header = header + "<meta name=\"" + entry.Key + "\" content='" + entry.Value + "' />";
            }
            return header;
        }

        private string GetStyleSheets()
        {
            return "<meta name=\"viewport\" content=\"width=device-width, minimum-scale=0.25\" />"
                + "<link rel=\"stylesheet\" type=\"text/css\" href=\"css/cbthemes.dark.css\"/>";
        }

        private string GetScripts()
        {
            return "<script type=\"text/javascript\" src=\"js/jquery-2.1.1.min.js\"></script>"
                + "<script type=\"text/javascript\" src=\"js/jquery-ui.min.js\"></script>"
                + "<script type=\"text/javascript\" src=\"js/cb.web.controls.all.js\"></script>"
                + "<script type=\"text/javascript\" src=\"js/cb.web.controls.init.js\"></script>";
        }

        private string GetIndexBody()
        {
            // EscapeUriString percent-encodes the HTML, for example quotes and angle brackets, so
            // it can sit inside the double-quoted attribute as a single value.
            return "<body><div id=\"toggleView\" class=\"contentview\" data-html=\"" + Uri.EscapeUriString(this.m_htmlData) + "\"></div></body>";
        }

        /// <summary>
        /// Reads only stored state, so it returns an empty body attribute until GetActivateHtml has
        /// selected something.
        /// </summary>
        public string GetIndexFile()
        {
            return "<!DOCTYPE html><html lang=\"en\">" + this.GetIndexHead() + this.GetIndexBody() + "</html>";
        }
        #endregion
    }
}
