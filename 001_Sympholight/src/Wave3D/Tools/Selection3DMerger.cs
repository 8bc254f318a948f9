using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// Merges the elements picked in the 3D view with the selection. The rule by which a pick adds
    /// to or toggles in the selection (with keys held) is in no file of this tree: the pick becomes
    /// the new selection, and a pick of nothing clears it.
    /// </summary>
    public sealed class Selection3DMerger : ISelection3DMerger
    {
        private readonly ISelectionManager selectionManager;

        public Selection3DMerger(ISelectionManager selectionManager)
        {
            this.selectionManager = selectionManager;
        }

        public IList<LayoutElement> Merge(IList<LayoutElement> newSelection)
        {
            return Merge(selectionManager.Control3DSelection.Select(entry => entry.Item2).ToList(), newSelection);
        }

        public IList<LayoutElement> Merge(IList<LayoutElement> oldSelection, IList<LayoutElement> newSelection)
        {
            return newSelection?.Where(element => element != null).Distinct().ToList() ?? new List<LayoutElement>();
        }

        public void Dispose()
        {
        }
    }
}
