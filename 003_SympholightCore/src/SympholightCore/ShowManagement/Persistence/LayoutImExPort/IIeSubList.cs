/*
 * Exposes a mutable list of child IIeItem nodes.
 */
using System.Collections.Generic;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
    public interface IIeSubList
    {
        IList<IIeItem> SubList { get; }
    }
}
