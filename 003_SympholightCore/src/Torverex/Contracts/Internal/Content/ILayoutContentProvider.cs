using System.Collections.Generic;
using Torverex.Contracts.Content.Effects;

namespace Torverex.Contracts.Internal.Content
{
    /// <summary>
    /// The layouts of the loaded project.
    /// </summary>
    public interface ILayoutContentProvider
    {
        /// <summary>
        /// Fills in, for each effect, the names of the layout and group it plays on.
        /// </summary>
        void SetLayoutAndGroupName(IEnumerable<IEffect> effects);
    }
}
