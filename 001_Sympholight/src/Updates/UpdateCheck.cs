// Stand-in: the product's update server (version feed and installer download) is outside this
// tree; the check never finds an update, so no installer is fetched or started.
namespace Sympholight.Updates
{
    public static class UpdateCheck
    {
        public static bool Check(out string currentVersion, out string newVersion, out string installerPath)
        {
            currentVersion = typeof(UpdateCheck).Assembly.GetName().Version.ToString();
            newVersion = null;
            installerPath = null;
            return false;
        }
    }
}
