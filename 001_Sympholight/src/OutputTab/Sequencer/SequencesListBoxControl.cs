using System.Windows.Controls;

namespace Sympholight.OutputTab.Sequencer
{
    /// <summary>
    /// The list of the show's sequences in the Output tab's sequences tool window (plain control: the main window only creates and places it).
    /// </summary>
    public class SequencesListBoxControl : UserControl
    {
    }
}
