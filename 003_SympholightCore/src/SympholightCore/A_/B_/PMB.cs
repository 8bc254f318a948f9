/*
 * Registers licensing services in an Autofac container and implements a dongle-based license
 * check. The module registers the GPIO instance when it is available, and on Windows-family
 * platforms it registers HaspProtection as a single shared instance. The HaspProtection
 * constructor first hashes four installed files beside the executing assembly. Only when every
 * file matches does it attempt a dongle login, and it records whether a real login result came
 * back. The static license properties each open their own dongle session, read the head of the
 * main dongle file or test a feature, and log out again. GetCurrentLicenseLevel combines these
 * properties in a fixed order.
 */
using System;
using A;
using System.Linq;
using Autofac;
using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Base.Protection.Pic;
using Torverex.Devices.ENet.Management;

namespace SympholightCore.A_.B_
{
    internal sealed class ProtectionModule : Autofac.Module
    {
        public ProtectionModule()
        {
        }
        protected override void Load(Autofac.ContainerBuilder builder)
        {
            base.Load(builder);
            // Registers the GPIO instance only when the GPIO is available.
            if (RaspberryGpio.IsAvailable())
            {
                // One GPIO instance is exposed under two service types, so consumers of either
                // interface share the same object.
                builder.RegisterInstance(RaspberryGpio.Instance).As<IPicIoInterface>().As<IInstanceSelectedEventSource>();
            }
            // Only the Windows-family platform IDs register the dongle protection, so on Unix or
            // MacOSX this module registers no IProtectionImplementation.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32NT:
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.WinCE:
                case PlatformID.Xbox:
                    // SingleInstance makes the constructor, with its file hashing and dongle
                    // login, run once per container, and AsImplementedInterfaces also exposes
                    // IHaspExtendedAccess.
                    builder.RegisterType<HaspProtection>().As<IProtectionImplementation>().AsImplementedInterfaces().SingleInstance();
                    break;
            }
        }
    }

    internal sealed class HaspProtection : IProtectionImplementation, IHaspExtendedAccess
    {
        /// <summary>
        /// A status value cast from a number and used only as a marker for a login that was
        /// skipped, so that it can be told apart from any result Login returns.
        /// </summary>
        private const Aladdin.HASP.HaspStatus NotChecked = (Aladdin.HASP.HaspStatus)652;

        /// <summary>
        /// Each entry pairs a file name, relative to the assembly directory, with the Base64
        /// SHA-256 hashes accepted for it.
        /// </summary>
        private readonly FileChecksum[] checkedFiles;
        private readonly bool dongleCheckActive;
        private readonly bool? filesVerified;

        public HaspProtection()
        {
            checkedFiles = new[]
            {
                new FileChecksum { FileName = EHC.H(173477), ValidHashes = new[] { EHC.H(173522) } },
                new FileChecksum { FileName = EHC.H(173611), ValidHashes = new[] { EHC.H(173664) } },
                new FileChecksum { FileName = EHC.H(173753), ValidHashes = new[] { EHC.H(173790) } },
                new FileChecksum { FileName = EHC.H(173879), ValidHashes = new[] { EHC.H(173924) } }
            };
            // VerifyInstalledFiles reads checkedFiles, so this step has to follow the array's
            // assignment above.
            if (this.filesVerified == null)
            {
                this.filesVerified = VerifyInstalledFiles();
            }

            try
            {
                // The same feature setup, the default program number with the NotRemote and
                // IgnoreTS options, is repeated in GetDongleId and ReadDongleMemory.
                var feature = Aladdin.HASP.HaspFeature.ProgNumDefault;
                feature.SetOptions(Aladdin.HASP.FeatureOptions.NotRemote, Aladdin.HASP.FeatureOptions.Default);
                feature.SetOptions(Aladdin.HASP.FeatureOptions.IgnoreTS, Aladdin.HASP.FeatureOptions.Default);
                var hasp = new Aladdin.HASP.Hasp(feature);
                // If the files did not verify, no login is attempted and the marker is used as the
                // result.
                var loginStatus = filesVerified.Value ? hasp.Login(EHC.H(171507)) : NotChecked;
                if (loginStatus == Aladdin.HASP.HaspStatus.StatusOk)
                {
                    hasp.Logout();
                }

                // Any real login result, even a failed one, turns the check on, and only a skipped
                // login leaves it off. For example, if the files verify and no dongle answers,
                // Login returns an error status, dongleCheckActive becomes true, and
                // ShouldCheckRegularly then asks for checks.
                this.dongleCheckActive = loginStatus != NotChecked;
            }
            catch
            {
                // An exception while creating the session or logging in turns the check off.
                this.dongleCheckActive = false;
            }
        }

        /// <summary>
        /// The demo flag is bit 0x80 of the 16-bit mode word at byte offset 0x10 of the dongle's
        /// main file. For example, bytes 0x81 0x00 there give mode 0x0081, so the flag is set.
        /// </summary>
        internal static bool IsDemoLicense
        {
            get
            {
                ushort mode;
                if (ReadDongleMemory(out var buffer) != Aladdin.HASP.HaspStatus.StatusOk)
                {
                    // A dongle that can't be read doesn't count as a demo.
                    return false;
                }

                mode = BitConverter.ToUInt16(buffer, 0x10);
                return (mode & 0x80) == 0x80;
            }
        }

        /// <summary>
        /// Valid means the buffer starts with the expected header text, bit 0x40 of the mode word
        /// is clear, and bit 0x02 or bit 0x04 is set. For example, mode 0x0006 is valid if the
        /// header matches, while 0x0042 is not valid because 0x40 vetoes it.
        /// </summary>
        internal static bool IsValidLicense
        {
            get
            {
                if (ReadDongleMemory(out var buffer) != Aladdin.HASP.HaspStatus.StatusOk)
                {
                    return false;
                }

                var encoding = System.Text.Encoding.ASCII.GetString(buffer, 0, EHC.H(171474).Length);
                var mode = BitConverter.ToUInt16(buffer, 0x10);
                if ((mode & 0x40) == 0x40)
                {
                    return false;
                }

                return encoding == EHC.H(171474) &&
                       ((mode & 0x02) == 0x02 ||
                        (mode & 0x04) == 0x04);
            }
        }

        internal static bool IsFullFeatureLicensed
        {
            get
            {
                // A separate login to the feature with program number 7: if it succeeds, the
                // feature is present, and the session is closed at once.
                var feature = Aladdin.HASP.HaspFeature.FromProgNum(7);
                feature.SetOptions(Aladdin.HASP.FeatureOptions.NotRemote, Aladdin.HASP.FeatureOptions.Default);
                feature.SetOptions(Aladdin.HASP.FeatureOptions.IgnoreTS, Aladdin.HASP.FeatureOptions.Default);
                var hasp = new Aladdin.HASP.Hasp(feature);
                if (hasp.Login(EHC.H(171507)) == Aladdin.HASP.HaspStatus.StatusOk)
                {
                    hasp.Logout();
                    return true;
                }
                return false;
            }
        }

        public bool IsDongleCheckActive()
        {
            return dongleCheckActive;
        }

        /// <summary>
        /// The order matters. Demo is tested first, so a demo dongle reports Demo even if its valid
        /// bits are set. A valid license without feature 7 reports Colorblind. Each property opens
        /// its own session, so one call makes up to three logins.
        /// </summary>
        public LicenseLevel GetCurrentLicenseLevel()
        {
            if (IsDemoLicense)
            {
                return LicenseLevel.Demo;
            }

            if (!IsValidLicense)
            {
                return LicenseLevel.None;
            }

            if (!IsFullFeatureLicensed)
            {
                return LicenseLevel.Colorblind;
            }

            return LicenseLevel.Full;
        }

        public bool ShouldCheckRegularly(out int suggestedInterval)
        {
            // The interval is set whatever the result is, and it matters only when the method
            // returns true.
            suggestedInterval = 5000;

            return dongleCheckActive;
        }

        /// <summary>
        /// Returns null when the login fails, when the session info can't be read, or when the id
        /// attribute is missing or isn't an unsigned integer.
        /// </summary>
        public uint? GetDongleId()
        {
            var feature = Aladdin.HASP.HaspFeature.ProgNumDefault;
            feature.SetOptions(Aladdin.HASP.FeatureOptions.NotRemote, Aladdin.HASP.FeatureOptions.Default);
            feature.SetOptions(Aladdin.HASP.FeatureOptions.IgnoreTS, Aladdin.HASP.FeatureOptions.Default);
            var hasp = new Aladdin.HASP.Hasp(feature);
            if (hasp.Login(EHC.H(171507)) != Aladdin.HASP.HaspStatus.StatusOk)
            {
                return null;
            }

            // The id comes from the library's session information of the logged-in dongle, in a
            // format that holds only the id attribute of the key.
            string info = null;
            var status = hasp.GetSessionInfo("<haspformat root=\"hasp_info\"><hasp><attribute name=\"id\" /></hasp></haspformat>", ref info);
            // Logout comes before parsing, so the session is already closed if XDocument.Parse
            // throws.
            hasp.Logout();
            uint id;
            // Casting a missing attribute to string gives null, and uint.TryParse of null returns
            // false, so that case yields null.
            return status == Aladdin.HASP.HaspStatus.StatusOk &&
                   uint.TryParse((string)System.Xml.Linq.XDocument.Parse(info).Root?.Element("hasp")?.Attribute("id"), out id)
                ? id
                : (uint?)null;
        }

        // The limits, features and credits stand in a part of the dongle memory whose layout is in
        // no file here (only the header text and the mode word are known), so they are answered as
        // for a dongle that can't be read.
        public bool GetCurrentInformation(out bool clientSessionActivated, out bool protocolEngineCheckPerformed, out int maxAllowedEbusNodes, out int maxLedPoints, out int maxMrgbcwDevices, out int degreeOfProtection, out ulong features)
        {
            clientSessionActivated = protocolEngineCheckPerformed = false;
            maxAllowedEbusNodes = maxLedPoints = maxMrgbcwDevices = degreeOfProtection = 0;
            features = 0;
            return false;
        }

        /// <summary>
        /// All credit and expiry values are zero or false, and the false result marks them as
        /// unavailable.
        /// </summary>
        public bool GetCurrentInformation(out bool noCredits, out bool expired, out int daysRemaining, out int hoursRemaining, out int minutesRemaining, out int credits)
        {
            noCredits = expired = false;
            daysRemaining = hoursRemaining = minutesRemaining = credits = 0;
            return false;
        }

        // The order string's format is in no file here: no order string is made.
        public string GenerateCreditsFeaturesOrderString(uint dongleId, ushort currentMaxAllowedEbusNodes, ushort currentMaxLedPoints, ulong currentFeatures, ushort additionalLedPoints, ushort additionalEbusNodes, ulong additionalFeatures)
        {
            return null;
        }

        // The upgrade file's format is in no file here: every upgrade file is refused.
        public bool SetCreditsFromUpgradeFile(System.IO.Stream upgradeFile, out string errorMessage)
        {
            errorMessage = "The dongle can't be upgraded from this file.";
            return false;
        }

        /// <summary>
        /// Hashes each listed file in the assembly's directory and counts the matches. It returns
        /// true only when every file matched. A missing or unreadable file is caught and simply
        /// isn't counted, so with four files and three matches the result is false.
        /// </summary>
        private bool VerifyInstalledFiles()
        {
            // If the assembly location has no directory part, a fixed fallback path is used.
            string directoryName = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? EHC.H(5737);
            int matchCount = 0;
            foreach (var checkedFile in checkedFiles)
            {
                var fileName = System.IO.Path.Combine(directoryName, checkedFile.FileName);
                try
                {
                    HashMatcher matcher = new HashMatcher();
                    byte[] hash;
                    using (var sHA256Managed = new System.Security.Cryptography.SHA256Managed())
                    {
                        using (var fileStream = System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                        {
                            using (var stream = new System.Security.Cryptography.CryptoStream(fileStream, sHA256Managed, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                // Reading the CryptoStream to its end pushes every byte through
                                // the hash. Hash is taken only after the end, once the final block
                                // has been transformed.
                                while (stream.ReadByte() != -1) { }
                                hash = sHA256Managed.Hash;
                            }
                        }
                    }
                    // The hash is compared as Base64 text, by exact, case-sensitive string
                    // equality against each accepted value.
                    matcher.Hash = System.Convert.ToBase64String(hash);
                    if (checkedFile.ValidHashes.Any(new Func<string, bool>(matcher.Matches)))
                    {
                        matchCount++;
                    }
                }
                catch (Exception)
                {
                }
            }
            bool allMatched = matchCount == checkedFiles.Length;
            return allMatched;
        }

        /// <summary>
        /// Logs in, reads at most 48 bytes of the main file, and logs out. It returns the status of
        /// the last step attempted, and the buffer is non-null only when the read succeeded. For
        /// example, a 64-byte file gives a 48-byte buffer and a 20-byte file gives a 20-byte
        /// buffer.
        /// </summary>
        private static Aladdin.HASP.HaspStatus ReadDongleMemory(out byte[] buffer)
        {
            var feature = Aladdin.HASP.HaspFeature.ProgNumDefault;
            feature.SetOptions(Aladdin.HASP.FeatureOptions.NotRemote, Aladdin.HASP.FeatureOptions.Default);
            feature.SetOptions(Aladdin.HASP.FeatureOptions.IgnoreTS, Aladdin.HASP.FeatureOptions.Default);
            buffer = null;
            var hasp = new Aladdin.HASP.Hasp(feature);
            var loginStatus = hasp.Login(EHC.H(171507));
            if (loginStatus == Aladdin.HASP.HaspStatus.StatusOk)
            {
                int fileSize = 0;
                var sizeFile = hasp.GetFile(Aladdin.HASP.HaspFileId.Main);
                // The size query's status replaces the login status, so a failure here is what the
                // method returns.
                loginStatus = sizeFile.FileSize(ref fileSize);
                if (fileSize > 48)
                {
                    fileSize = 48;
                }

                if (loginStatus == Aladdin.HASP.HaspStatus.StatusOk)
                {
                    var dataFile = hasp.GetFile(Aladdin.HASP.HaspFileId.Main);
                    buffer = new byte[fileSize];
                    loginStatus = dataFile.Read(buffer, 0, buffer.Length);
                    if (loginStatus != Aladdin.HASP.HaspStatus.StatusOk)
                    {
                        buffer = null;
                    }
                }

                // Logout runs only after a successful login, whether or not the reads succeeded.
                hasp.Logout();
            }
            return loginStatus;
        }

        /// <summary>
        /// Holds the computed hash so that its Matches method can serve as the predicate passed to
        /// Any.
        /// </summary>
        private sealed class HashMatcher
        {
            public string Hash;

            internal bool Matches(string expected)
            {
                return this.Hash == expected;
            }
        }
    }

    internal class FileChecksum
    {
        public string FileName;
        public string[] ValidHashes;
    }

    internal class ProtectionTag
    {
    }
}
