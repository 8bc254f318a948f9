using System.Windows.Controls;

namespace Sympholight.OutputTab.Sequencer
{
    /// <summary>
    /// The list of the show's sequences in the Output tab's sequences tool window. It shows the
    /// timeline's sequence list, so a sequence picked here is opened in the timeline.
    /// </summary>
    public class SequencesListBoxControl : UserControl
    {
        private readonly ListBox _list = new ListBox { DisplayMemberPath = "Name", IsSynchronizedWithCurrentItem = true };

        public SequencesListBoxControl()
        {
            Content = _list;
        }

        internal void Init(A.SequenceListController sequences)
        {
            _list.ItemsSource = sequences.SequenceCollectionView;
        }
    }
}
