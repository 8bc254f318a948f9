// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's fixture groups
// repository, fed from the layout model while active; it only keeps the ids, the new engine
// itself is not part of this tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the fixture groups of the layout model into the new engine's repository.
    /// </summary>
    public sealed class FixtureRepositoryLayoutModelObserver : LayoutModelRepositoryObserver
    {
        public FixtureRepositoryLayoutModelObserver(LayoutModel layoutModel)
            : base(layoutModel)
        {
        }

        protected override IEnumerable<Guid> ReadIds(LayoutModel layoutModel)
        {
            return layoutModel.Layouts.SelectMany(l => l.Groups).Select(g => g.ID);
        }
    }
}
