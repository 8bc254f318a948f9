/*
 * Records one RGB wildcard group converted to the RGBW class during layout migration; the RGBW
 * integration updater fills only OldGroup and IsRgbwByGroupIndex.
 */
using System.Collections.Generic;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
  public class RgbwGroupTransferInfo
  {
    public PersistentLayoutGroup OldGroup;
    public PersistentLayoutGroup NewGroup;
    public int OldGroupIndex;
    public int NewGroupIndex;
    public List<bool> IsRgbwByGroupIndex;
    public readonly List<PersistentLayoutItem> RgbItems = new List<PersistentLayoutItem>();
    public readonly List<PersistentLayoutItem> RgbwItems = new List<PersistentLayoutItem>();
  }
}
