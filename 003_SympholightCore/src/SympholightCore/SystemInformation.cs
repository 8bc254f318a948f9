/*
 * Reports the running instance's status on demand. Each property computes its value when read,
 * from the injected platform features, configuration, engine and network data provider, so two
 * reads can differ. Memory and processor figures are null when the platform cannot supply them.
 * Disk figures first find the volume holding the package folder by walking up from that folder to
 * a drive root. They then report either a used percentage or a readable free/total text.
 */
using System;
using System.IO;
using System.Reflection;

using Torverex.Base.Utils;

using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Engine;

using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using SympholightCore.ENet.Management;

namespace SympholightCore
{
   public class SystemInformation : ISystemInformation
   {
      public SystemInformation(IPlatformFeatures platformFeatures, ISympholightConfigurationInternal configuration, 
         SympholightHardwareBase hardwareBase, IENetSympholightDataProvider dataProvider, IEngineCoreInternal engine,
         IPathHelper pathHelper)
      {
         _platformFeatures = platformFeatures;
         _configuration = configuration;
         _hardwareBase = hardwareBase;
         _dataProvider = dataProvider;
         _engine = engine;
         _pathHelper = pathHelper;
      }

      /// <summary>
      /// The index equals the number of 1024 divisions done in GetSizeSuffix.
      /// </summary>
      private static readonly string[] SizeSuffixes = 
                   { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
      private readonly IPlatformFeatures _platformFeatures;
      private readonly ISympholightConfigurationInternal _configuration;
      private readonly SympholightHardwareBase _hardwareBase;
      private readonly IENetSympholightDataProvider _dataProvider;
      private readonly IEngineCoreInternal _engine;
      private readonly IPathHelper _pathHelper;

      public string Name
      {
         // Placeholders are replaced case-sensitively. For example, "Show-{MachineName}" on
         // machine HALL1 becomes "Show-HALL1".
         get { return _configuration.Name.Replace("{UserName}", Environment.UserName).Replace("{MachineName}", Environment.MachineName); }
      }

      public string HardwareDescription
      {
         get
         {
            // Maps each known hardware base to a display text; any other value yields null.
            switch (_hardwareBase)
            {
               case SympholightHardwareBase.Server:
                  return "Sympholight Server";
               case SympholightHardwareBase.Player:
                  return "Sympholight Player";
               case SympholightHardwareBase.Client:
                  return "Sympholight Client";
               case SympholightHardwareBase.Embedded:
                  return "BeagleBone Black";
               case SympholightHardwareBase.UEmbedded:
                  return "BeagleBone Black Pro";
               case SympholightHardwareBase.Raspberry:
                  return "Raspberry Pi";
               case SympholightHardwareBase.Mockup:
                  return "Mockup";
               default:
                  return null;
            }
         }
      }

      public string SystemVersion
      {
         // ToString(3) keeps major.minor.build, for example 2.4.1 from 2.4.1.0.
         get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(3); }
      }

      public float EngineFps
      {
         get { return (float)_engine.Fps; }
      }

      public long LatePacketsCount
      {
         get { return _dataProvider.LateDatagrams; }
      }

      public double? CpuLoad
      {
         get 
         { 
            // The platform value is divided by 100, so 45 becomes 0.45.
            if (!_platformFeatures.CanGetProcessorLoad)
            {
               return null;
            }
            return _platformFeatures.GetProcessorLoad() / 100d;
         }
      }

      public double? MemoryUsage
      {
         get 
         { 
            var result = (double?)null;
            // Both memory abilities are required; if either is missing the result stays null. For
            // example, total 8e9 and free 3e9 give 5e9.
            if (_platformFeatures.CanGetMemoryFree && _platformFeatures.CanGetMemoryTotal)
            {
               result = (_platformFeatures.GetTotalMemory() - _platformFeatures.GetFreeMemory());
            }
            return result;
         }
      }

      public double? MemoryTotal
      {
         get 
         { 
            if (!_platformFeatures.CanGetMemoryTotal)
            {
               return null;
            }
            return _platformFeatures.GetTotalMemory();
         }
      }

      public TimeSpan SystemUpTime
      {
         // Converts microseconds to milliseconds: 5,000,000 becomes 5,000 ms, a five-second span.
         get { return TimeSpan.FromMilliseconds(HighResolutionCounter.Microseconds / 1000d); }
      }

      public Int32 UsedDiskSpace
      {
         get
         {
             // Returns the percentage of the volume already used, or 0 when no volume matched.
             return GetHardDiskFreeSpace();
         }
      }

      public String AvailableDiskSpaceDescription
      {
          get
          {
              return GetHardDiskFreeSpaceDescription();
          }
      }

      private Int32 GetHardDiskFreeSpace()
      {
          var drives = DriveInfo.GetDrives();
          var directoryInfo = new DirectoryInfo(_pathHelper.GetPath(RootPathKind.Root, VersionedPath.NonVersioned, PathHelper.CmsPackageFolder));
          var volumeInfo = default(DriveInfo);
          
          // Climbs from the folder toward the root until a drive root matches. On Unix, /var/x/pkg
          // with drives / and /var stops at /var, the nearest mount.
          while (directoryInfo != null && volumeInfo == null)
          {
              for (var i = 0; i < drives.Length; i++)
              {
                  // String.Equals compares ordinally and case-sensitively, so the paths must match
                  // exactly.
                  if (directoryInfo.FullName.Equals(drives[i].RootDirectory.FullName))
                  {
                      volumeInfo = drives[i];
                      break;
                  }
              }
              directoryInfo = directoryInfo.Parent;
          }
          
          if (volumeInfo != null)
          {
              var availableFreeSpace = volumeInfo.AvailableFreeSpace;
              var totalSize = (double)volumeInfo.TotalSize;

              // Total 100 GB with 25 GB free gives (100 − 25) × 100 / 100 = 75; the cast truncates
              // any fraction.
              return (Int32)(((totalSize - availableFreeSpace) * 100) / totalSize);
          }
          return 0;
      }

      private String GetHardDiskFreeSpaceDescription()
      {
          var drives = DriveInfo.GetDrives();
          var directoryInfo = new DirectoryInfo(_pathHelper.GetPath(RootPathKind.Root, VersionedPath.NonVersioned, PathHelper.CmsPackageFolder));
          var volumeInfo = default(DriveInfo);
          while (directoryInfo != null && volumeInfo == null)
          {
              for (var i = 0; i < drives.Length; i++)
              {
                  if (directoryInfo.FullName.Equals(drives[i].RootDirectory.FullName))
                  {
                      volumeInfo = drives[i];
                      break;
                  }
              }
              directoryInfo = directoryInfo.Parent;
          }

          if (volumeInfo != null)
          {
              var availableFreeSpace = volumeInfo.AvailableFreeSpace;
              var totalSize = volumeInfo.TotalSize;

              // For example, 1.5 GB free on 32 GB gives "1.5 GB/32.0 GB free".
              return GetSizeSuffix(availableFreeSpace) + "/" + GetSizeSuffix(totalSize) + " free";
          }

          return "unknown";
      }

      static string GetSizeSuffix(Int64 bytes)
      {
          // Formats the magnitude and prefixes a minus sign.
          if (bytes < 0) 
              return "-" + GetSizeSuffix(-bytes);

          var i = 0;
          var newBytes = (Decimal)bytes;

          // Math.Round on decimal rounds halves to even, so 600 bytes (0.59) moves up to KB, while
          // 512 bytes (0.5 rounds to 0) stays in bytes. Likewise 1536 becomes 1.5 with index 1.
          while (Math.Round(newBytes / 1024) >= 1)
          {
              newBytes /= 1024;
              i++;
          }
          // Values that were scaled get one decimal, for example "1.5 KB"; unscaled byte counts
          // print as whole numbers, for example "512 bytes".
          if (i != 0)
          {
              return string.Format("{0:n1} {1}", newBytes, SizeSuffixes[i]);
          }

          return string.Format("{0:n0} {1}", newBytes, SizeSuffixes[i]);
      }
   }
}
