/*
 * The four setup modes: build, patch, background and test.
 */
namespace Sympholight.Wave3D
{
    public enum SetupMode
    {
        Build,
        Patch,
        Background,
        Test,
    }
}
