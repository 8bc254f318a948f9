/*
 * Defines four routed UI commands for the edit, cancel, commit and delete steps of item editing,
 * each using the same string for its text and name and owned by this class.
 */
using System.Windows.Input;

namespace Sympholight.ActionPad.EditorLibrary.ViewModel
{
    public static class TransactionCommands
    {
        public static RoutedUICommand Edit = new RoutedUICommand("Edit", "Edit", typeof(TransactionCommands));
        public static RoutedUICommand Cancel = new RoutedUICommand("Cancel", "Cancel", typeof(TransactionCommands));
        public static RoutedUICommand Commit = new RoutedUICommand("Commit", "Commit", typeof(TransactionCommands));
        public static RoutedUICommand Delete = new RoutedUICommand("Delete", "Delete", typeof(TransactionCommands));

    }
}
