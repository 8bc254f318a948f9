// Compile-only stand-in for Actipro: namespaces that the callers name in usings and whose
// types are not all written yet (each holds an internal marker only).

namespace ActiproSoftware.UI.Xaml.Controls.DataGrid
{
    internal static class NamespaceMarker
    {
    }
}
