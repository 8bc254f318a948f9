// Compile-only stand-in for Actipro: namespaces that the callers name in usings and whose
// types are not all written yet (each holds an internal marker only).

namespace ActiproSoftware.Windows.Controls.PropertyGrid.DetailEditors
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Grids
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Data.PropertyGrid
{
    internal static class NamespaceMarker
    {
    }
}
