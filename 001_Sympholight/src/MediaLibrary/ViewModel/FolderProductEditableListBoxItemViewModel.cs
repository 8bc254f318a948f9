/*
 * Adds no behaviour of its own: the constructor hands the list element and level straight to
 * ProductEditableListBoxItemViewModel.
 */
using Sympholight.MediaLibrary.BaseViewModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Sympholight.MediaLibrary.ViewModel
{
    public class FolderProductEditableListBoxItemViewModel: ProductEditableListBoxItemViewModel
    {

        public FolderProductEditableListBoxItemViewModel(ListElement key, int level)
            : base(key, level)
        {
        }

    }
}
