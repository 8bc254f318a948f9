/*
 * Plain data holder with two independent flags and a list of strings; nothing here reads or checks
 * them.
 */
using System.Collections.Generic;

namespace Sympholight.ActionPad.Controls.Assimilation
{
    public class AssimilationInfo
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssimilationInfo()
        {
            // The list starts empty and its setter is private, so callers add to this one instance
            // rather than replacing it.
            ControlJsons = new List<string>();
        }

        private bool _isCaption;
        public bool IsCaption
        {
            get { return _isCaption; }
            set { _isCaption = value; }
        }

        private bool _isTooltips;
        public bool IsTooltips
        {
            get { return _isTooltips; }
            set { _isTooltips = value; }
        }

        private List<string> _controlJsons;
        public List<string> ControlJsons
        {
            get { return _controlJsons; }
            private set { _controlJsons = value; }
        }
    }
}
