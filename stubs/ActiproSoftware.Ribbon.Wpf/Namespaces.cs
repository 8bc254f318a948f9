// Compile-only stand-in for Actipro: namespaces that the callers name in usings and whose
// types are not all written yet (each holds an internal marker only).

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
    internal static class NamespaceMarker
    {
    }
}
