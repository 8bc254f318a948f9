// Compile-only stand-in for WaveEngine: namespaces that the callers name in usings and whose
// types are not all written yet (each holds an internal marker only).

namespace WaveEngine.Adapter
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Common.Attributes
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Common.Input.Gestures
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Common.Math.Interpolation
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Components.GameActions
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Framework.Graphics.Effects
{
    internal static class NamespaceMarker
    {
    }
}

namespace WaveEngine.Framework.Threading
{
    /// <summary>Runs work off the engine's thread.</summary>
    public static class WaveBackgroundTask
    {
        public static System.Threading.Tasks.Task Run(System.Action action) => System.Threading.Tasks.Task.Run(action);
    }
}
