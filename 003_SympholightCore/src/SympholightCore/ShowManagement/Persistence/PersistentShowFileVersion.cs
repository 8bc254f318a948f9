/*
 * Holds one entry of a show file's version history and compares it with a System.Version.
 * ToVersion builds a Version from Value with Build appended, and IsNewerThan compares on that
 * basis.
 */
using System;
using A;

namespace SympholightCore.ShowManagement.Persistence
{
	internal static class PersistentShowFileVersionExtensions
	{
		public static bool IsNewerThan(this PersistentShowFileVersion showFileVersion, Version otherVersion)
		{
			Version ownVersion = showFileVersion.ToVersion();
			// Drops the revision part so only major, minor and build take part in the comparison.
			otherVersion = new Version(otherVersion.Major, otherVersion.Minor, otherVersion.Build);
			// A zero build means compare on major and minor only; own 2.4.7 against 2.3.0 becomes
			// 2.4 > 2.3.0, which is true.
			if (otherVersion.Build == 0)
			{
				ownVersion = new Version(ownVersion.Major, ownVersion.Minor);
			}
			return ownVersion > otherVersion;
		}
		public static Version ToVersion(this PersistentShowFileVersion showFileVersion)
		{
			return Version.Parse(showFileVersion.Value + string.Format(OPS.K(154792), showFileVersion.Build));
		}
	}

	[Serializable]
	public sealed class PersistentShowFileVersion
	{
		[System.Xml.Serialization.XmlAttribute]
		public String Value;
		[System.Xml.Serialization.XmlAttribute]
		public Int32 Build;
		[System.Xml.Serialization.XmlAttribute]
		public String Timestamp;
	}
}
