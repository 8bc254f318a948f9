// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's layouts
// repository, fed from the layout model while active; it only keeps the ids, the new engine
// itself is not part of this tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the layouts of the layout model into the new engine's repository.
    /// </summary>
    public sealed class LayoutRepositoryLayoutModelObserver : LayoutModelRepositoryObserver
    {
        public LayoutRepositoryLayoutModelObserver(LayoutModel layoutModel)
            : base(layoutModel)
        {
        }

        protected override IEnumerable<Guid> ReadIds(LayoutModel layoutModel)
        {
            return layoutModel.Layouts.Select(l => l.ID);
        }
    }
}
