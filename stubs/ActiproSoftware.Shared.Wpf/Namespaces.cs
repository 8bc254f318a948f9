// Compile-only stand-in for Actipro: namespaces that the callers name in usings and whose
// types are not all written yet (each holds an internal marker only).

namespace ActiproSoftware.Windows.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Input
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Shell
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.ColorSelection
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.MicroCharts
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Navigation
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Bars
{
    internal static class NamespaceMarker
    {
    }
}

namespace ActiproSoftware.Shared.Input
{
    internal static class NamespaceMarker
    {
    }
}
