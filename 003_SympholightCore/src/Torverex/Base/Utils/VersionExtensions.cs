using System;

namespace Torverex.Base.Utils
{
    public static class VersionExtensions
    {
        /// <summary>
        /// The version as shown to users: major.minor.build, followed by the service release when
        /// there is one, e.g. "4.2.1" or "4.2.1 SR2".
        /// </summary>
        public static string ToVersionString(this Version version, ushort serviceReleaseNumber)
        {
            string text = string.Format("{0}.{1}.{2}", version.Major, version.Minor, Math.Max(version.Build, 0));
            return serviceReleaseNumber > 0 ? text + " SR" + serviceReleaseNumber : text;
        }
    }
}
