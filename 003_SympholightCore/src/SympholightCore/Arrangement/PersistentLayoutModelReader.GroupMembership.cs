using System.Collections.Generic;

using SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace SympholightCore.Arrangement
{
    public sealed partial class PersistentLayoutModelReader
    {
        /// <summary>
        /// Reads the group membership string of a saved item, one character per non-wildcard group
        /// in group order ('X' for a member, as PersistentLayoutModelWriter writes it), and adds
        /// <paramref name="itemIndex"/> to the lists of the groups the item belongs to.
        /// </summary>
        private static void AssignItemToGroups(PersistentLayoutItem persistentLayoutItem, List<int>[] groupItemIndices, int itemIndex)
        {
            var membership = persistentLayoutItem.GroupMembership;
            if (membership == null)
                return;

            for (var i = 0; i < membership.Length && i < groupItemIndices.Length; i++)
            {
                if (membership[i] == 'X')
                    groupItemIndices[i].Add(itemIndex);
            }
        }
    }
}
