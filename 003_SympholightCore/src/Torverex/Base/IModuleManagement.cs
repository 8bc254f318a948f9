namespace Torverex.Base
{
    /// <summary>
    /// An optional part of the program that the core initializes with itself, starts once every
    /// core service exists, stops and disposes on shutdown (so it must also be IDisposable).
    /// </summary>
    public interface IModuleManagement
    {
        string Name { get; }

        bool Initialize();

        bool Start();

        bool Stop();
    }
}
