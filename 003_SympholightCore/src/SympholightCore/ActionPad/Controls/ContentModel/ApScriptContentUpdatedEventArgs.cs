using System;

namespace Torverex.Content.ActionPad.Controls.ContentModel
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

        /// <summary>
        /// Names the element the JSON is of as well.
        /// </summary>
        public ApScriptContentUpdatedEventArgs(string id, string json, string tabId)
            : this(json, tabId)
        {
            Id = id;
        }

        /// <summary>
        /// The id of the element the JSON is of; null when not given.
        /// </summary>
        public string Id { get; }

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
