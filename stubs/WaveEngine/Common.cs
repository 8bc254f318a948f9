// Compile-only stand-in for WaveEngine (WaveEngine.Common): the application the engine runs in.
namespace WaveEngine.Common
{
    /// <summary>The application hosting the engine.</summary>
    public interface IApplication
    {
        int Width { get; }

        int Height { get; }
    }
}
