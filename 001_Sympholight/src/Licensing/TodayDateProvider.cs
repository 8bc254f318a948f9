/*
 * Works out a "today" date that is never earlier than the latest of several pieces of evidence:
 * the system clock, last-access times of a list of paths, date strings read from WMI, and dates
 * stored earlier in the registry. The constructor folds these into latestDate one at a time,
 * keeping the maximum. It then writes that maximum back to several registry subkeys and exposes it
 * through GetTodayDate. Once a later date has been recorded, setting the clock back does not lower
 * the result. ReadStoredUsageDate and GetBiosDate start from the running latestDate, and
 * StoreUsageDate runs last so it saves the final maximum.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;

namespace Sympholight.Licensing
{
    internal sealed class TodayDateProvider
    {
        private readonly Random random;
        private readonly DateTime latestDate;
        private readonly DateTime todayDate;

        internal TodayDateProvider()
        {
            var currentTime = DateTime.Now;

            random = new Random(currentTime.Millisecond);

            latestDate = DateTime.Now;

            // GetLastAccessTime returns DateTime.Now on any failure, so a missing path cannot pull
            // the result below the current time.
            var dt = GetLastAccessTime(UsageDate9.BinaryPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate23.ReaderPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate7.PDFToolsPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate13.MsdnLibPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate24.NvInfoPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate16.OfficePath14);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate1.OfficePath15);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate10.OfficePath16);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate3.OfficePath17);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate4.HtmlHelp);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate2.RootKey);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate11.OutlookPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetLastAccessTime(UsageDate6.IntelPath);
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = GetBiosDate();
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            dt = ReadStoredUsageDate();
            if (dt > latestDate)
            {
                latestDate = dt;
            }

            StoreUsageDate();

            todayDate = latestDate;
        }

        internal DateTime GetTodayDate
        {
            get
            {
                return todayDate;
            }
        }

        /// <summary>
        /// Each subkey receives the same encoded date, and reading takes the maximum over all of
        /// them, so one surviving subkey is enough to keep the recorded date.
        /// </summary>
        private static readonly string[] usageKeyNames = { "Software\\ComputerName", "Software\\Microsoft\\WindowsNT", "Software\\Google\\Update", "Software\\MozillaOrganization\\WindowsMaintenanceService\\Logs", "Software\\Recordings" };

        private void StoreUsageDate()
        {
            try
            {
                // When the base key does not exist, nothing is written; the key is not created.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(UsageDate17.BaseRegistryKey, true);
                if (key == null)
                    return;

                foreach (var subKeyString in usageKeyNames)
                {
                    byte[] usageData = new byte[4];

                    random.NextBytes(usageData);

                    // Each byte is XORed with its own constant. The year is split into a low and a
                    // high byte: for year 2000 (0x07D0), bytes 0xD0^17 and 0x07^18 are stored, and
                    // reading computes 208 + 7*256 = 2000.
                    usageData[0] = (byte)(17 ^ (latestDate.Year & 0xff));
                    usageData[1] = (byte)(18 ^ (latestDate.Year >> 8));
                    usageData[2] = (byte)(19 ^ latestDate.Month);
                    usageData[3] = (byte)(20 ^ latestDate.Day);

                    // A subkey is opened for writing or created. The encrypted bytes go into its
                    // default (unnamed) value.
                    RegistryKey key2 = key.OpenSubKey(subKeyString, true) ?? key.CreateSubKey(subKeyString);
                    if (key2 == null)
                        continue;

                    key2.SetValue("", Protect(usageData), RegistryValueKind.Binary);
                }
                key.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The same entropy is passed to Protect and Unprotect; blobs only decrypt when both sides
        /// use identical bytes.
        /// </summary>
        private static readonly byte[] entropy = new byte[12] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

        private DateTime ReadStoredUsageDate()
        {
            // Starting from latestDate means the result is never below the running maximum.
            DateTime latestUsageDate = latestDate;

            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey(UsageDate18.BaseRegistryKey);
                if (key == null)
                    return latestDate;

                foreach (var subkeyString in usageKeyNames)
                {
                    RegistryKey key2 = key.OpenSubKey(subkeyString);
                    if (key2 != null)
                    {
                        // A missing or undecryptable value, or an impossible month or day, throws
                        // inside the loop. The outer catch then ends the loop and keeps the
                        // maximum found so far.
                        var data = Unprotect(key2.GetValue("") as byte[]);

                        var f = ((data[0] ^ 17) + (data[1] ^ 18) * 256);
                        var m = (data[2] ^ 19);
                        var t = data[3] ^ 20;

                        var usageDate = new DateTime(f, m, t);
                        if (usageDate > latestUsageDate)
                        {
                            latestUsageDate = usageDate;
                        }
                    }
                }

                key.Close();
            }
            catch
            {
            }

            return latestUsageDate;
        }

        private static byte[] Protect(byte[] plaintext)
        {
            try
            {
                // LocalMachine scope means any account on this machine can decrypt the blob, but a
                // blob copied from another machine will not decrypt.
                byte[] data = ProtectedData.Protect(plaintext, entropy, DataProtectionScope.LocalMachine);
                return data;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static byte[] Unprotect(byte[] ciphertext)
        {
            try
            {
                byte[] data = ProtectedData.Unprotect(ciphertext, entropy, DataProtectionScope.LocalMachine);
                return data;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static DateTime GetLastAccessTime(string file)
        {
            try
            {
                // Paths may be files or directories, so the access time is taken from whichever
                // one the attributes indicate.
                if ((File.GetAttributes(file) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    DirectoryInfo dir = new DirectoryInfo(file);
                    return dir.LastAccessTime;
                }

                FileInfo fileInfo = new FileInfo(file);
                return fileInfo.LastAccessTime;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        private DateTime GetBiosDate()
        {
            DateTime latestUsageDate = latestDate;

            try
            {
                // Queries all instances of the WMI class named by UsageDate15.BIOS.
                ManagementClass mgmtClass = new ManagementClass(UsageDate15.BIOS);

                // Keeps the values of the two properties whose names match by ordinal comparison,
                // dropping any value that is not a string.
                var result = mgmtClass.GetInstances()
                     .Cast<ManagementObject>()
                    .SelectMany(a => a.Properties.Cast<PropertyData>().Where(e => string.Compare(e.Name, UsageDate21.SMBIOSBIOSVersion, StringComparison.Ordinal) == 0 || string.Compare(e.Name, UsageDate20.ReleaseDate, StringComparison.Ordinal) == 0).Select(b => b.Value as string).Where(c => c != null));
                foreach (string manageString in result)
                {
                    int day, month, year;

                    // Year, month and day are cut from fixed offsets. If any part fails to parse,
                    // that string is skipped. A string too short for Substring throws, and the
                    // outer catch stops the whole scan.
                    if (int.TryParse(manageString.Substring(UsageDate19.ReleaseDateYear, 4), out year) && int.TryParse(manageString.Substring(UsageDate22.ReleaseDateMonth, 2), out month) && int.TryParse(manageString.Substring(UsageDate14.ReleaseDateDay, 2), out day))
                    {
                        var dt = new DateTime(year, month, day);
                        if (dt > latestUsageDate)
                        {
                            latestUsageDate = dt;
                        }
                    }
                }
            }
            catch
            {
            }

            return latestUsageDate;
        }
    }
}
