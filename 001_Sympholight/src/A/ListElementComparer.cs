/*
 * Sorts list elements so that every folder comes before every non-folder. Two elements of the same
 * kind are ordered by Name using current-culture comparison. Both arguments are cast to
 * ListElement, so only that type can be compared.
 */
using System;
using System.Collections;
using Sympholight.MediaLibrary.BaseViewModel;

namespace A
{
    internal sealed class ListElementComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var item1 = (ListElement)x;
            var item2 = (ListElement)y;
            if (item1.Type == ListElementType.Folder)
            {
                if (item2.Type == ListElementType.Folder)
                {
                    return string.Compare(item1.Name, item2.Name, StringComparison.CurrentCulture);
                }
                return -1;
            }

            if (item2.Type == ListElementType.Folder)
            {
                return 1;
            }
            return string.Compare(item1.Name, item2.Name, StringComparison.CurrentCulture);
        }
    }
}
