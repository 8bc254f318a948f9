using System;

namespace SympholightCore.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Carries a control's published JSON and the ID of the tab it belongs to.
    /// </summary>
    public class ApScriptContentUpdatedEventArgs : EventArgs
    {
        private readonly string _json;

        private readonly string _tabId;

        /// <summary>
        /// ApTabImpl passes the tab's ParentID here, which may be null before it is set.
        /// </summary>
        public ApScriptContentUpdatedEventArgs(string json, string tabId)
        {
            _json = json;
            _tabId = tabId;
        }

        public string Json
        {
            get { return _json; }
        }

        public string TabId
        {
            get { return _tabId; }
        }
    }
}
