// Compile-only stand-in for Actipro's data grid contributions: the themed data grid.
namespace ActiproSoftware.Windows.Controls.DataGrid
{
    /// <summary>A WPF data grid in the application's theme.</summary>
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }
}
