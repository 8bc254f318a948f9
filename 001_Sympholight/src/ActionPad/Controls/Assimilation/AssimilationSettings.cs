using System.Collections.Generic;

namespace Sympholight.ActionPad.Controls.Assimilation
{
    /// <summary>
    /// The choices of the assimilation dialog over an <see cref="AssimilationInfo" />: which
    /// properties (caption, tooltips) the assimilated controls take over, grouped under the
    /// headers of <see cref="AssimilationGroupModel" />.
    /// </summary>
    public class AssimilationSettings
    {
        private readonly AssimilationInfo _info;

        public AssimilationSettings(AssimilationInfo info)
        {
            _info = info;
        }

        public AssimilationInfo Info
        {
            get { return _info; }
        }

        /// <summary>
        /// Group header to (setting name to checked state), from the current info.
        /// </summary>
        public Dictionary<string, Dictionary<string, bool>> CreateSettings()
        {
            return new Dictionary<string, Dictionary<string, bool>>
            {
                { AssimilationGroupModel.HeaderGeneral, new Dictionary<string, bool> { { AssimilationGroupModel.ItemCaption, _info.IsCaption } } },
                { AssimilationGroupModel.HeaderText, new Dictionary<string, bool> { { AssimilationGroupModel.ItemTooltips, _info.IsTooltips } } }
            };
        }

        /// <summary>
        /// Writes the checked state of one setting back to the info; unknown names are ignored.
        /// </summary>
        public void SetResult(string name, bool value)
        {
            if (name == AssimilationGroupModel.ItemCaption)
            {
                _info.IsCaption = value;
            }
            else if (name == AssimilationGroupModel.ItemTooltips)
            {
                _info.IsTooltips = value;
            }
        }
    }
}
