/*
 * Keeps the address of the ActionPad web content up to date and puts that content on disk. The
 * constructor extracts the embedded resources under the namespace of ReadMe into FileLocation,
 * mapping dotted resource names onto a fixed set of sub-folders, and subscribes to
 * NetworkInfo.Changed. Whenever the interface or port setter changes a value, and whenever the
 * network changes, Refresh picks an IPv4 address, formats ActionPadUrl from it and the port, and
 * raises ActionPadUrlChanged if the text differs. GetHtmlDataFromFile reads the extracted files
 * back as raw bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using Torverex.Base.Utils;
using Torverex.Content.ActionPad.Resources.html;
using log4net;

namespace Sympholight.ActionPad
{
    public sealed class GuiEditorConfiguration
    {
        /// <summary>
        /// Namespace of ReadMe; GetListOfEmbeddedFiles keeps only manifest resources whose names
        /// contain it.
        /// </summary>
        private readonly string _fileCollectionNamePrefix;
        private readonly ILog _logger = LogManager.GetLogger(typeof(GuiEditorConfiguration));
        /// <summary>
        /// Holds either a string that parsed as an IP address or null; Refresh falls back to
        /// NetworkInfo.DefaultIp when it is null or unparsable.
        /// </summary>
        private string _defaultWebserverInterface;
        private int _defaultWebserverPort;
        private string _helpUrl;
        private readonly string _fileLocation;
        
        public GuiEditorConfiguration(string fileLocation, string defaultWebserverInterface, int defaultWebserverPort)
        {
            // ReadMe serves only as an anchor: its namespace selects the embedded resources, and
            // its assembly is where they are read from. Namespace is null for a type in the global
            // namespace, hence the check below.
            _fileCollectionNamePrefix = typeof(ReadMe).Namespace;

            if (_fileCollectionNamePrefix == null)
            {
                throw new InvalidOperationException($"Failed to get namespace from {typeof(ReadMe)}.");
            }
            // These assignments go through the setters, so Refresh runs here only when a value
            // differs from its field default. With a null interface and port 0, neither setter
            // fires and ActionPadUrl stays null until a later change.
            DefaultWebserverInterface = defaultWebserverInterface;
            DefaultWebserverPort = defaultWebserverPort;

            _fileLocation = fileLocation;

            if (!Directory.Exists(FileLocation))
            {
                Directory.CreateDirectory(FileLocation);
            }

            // Extraction runs on every construction and replaces files already present, so edits
            // made on disk under FileLocation do not survive a new instance.
            CopyWebFileResources(FileLocation);

            // Subscribed last, after the URL and files are ready; the handler only queues Refresh
            // on the WPF dispatcher.
            NetworkInfo.Changed += NetworkInfo_Changed;
        }

        public string ActionPadUrl
        {
            get => _helpUrl;
            private set
            {
                _helpUrl = value;
            }
        }

        public string FileLocation => _fileLocation;

        public string DefaultWebserverInterface
        {
            set
            {
                if (_defaultWebserverInterface != value)
                {
                    // The change check compares against the raw value but stores null for text
                    // that is not an IP address. Setting the same invalid text twice therefore
                    // runs Refresh both times.
                    _defaultWebserverInterface = IPAddress.TryParse(value, out _) ? value : null;
                    Refresh();
                }
            }
        }

        public int DefaultWebserverPort
        {
            set
            {
                if (_defaultWebserverPort != value)
                {
                    _defaultWebserverPort = value;
                    Refresh();
                }
            }
        }

        public event EventHandler ActionPadUrlChanged;

        private List<string> GetListOfEmbeddedFiles(Assembly a)
        {
            var embeddedResources = new List<string>();

            var allResources = a.GetManifestResourceNames();
            for (var i = 0; i < allResources.Length; i++)
            {
                var resource = allResources[i];
                // Contains matches the prefix anywhere in the name, so CopyWebFileResources checks
                // again that the name starts with it.
                if (resource.Contains(_fileCollectionNamePrefix))
                {
                    embeddedResources.Add(resource);
                }
            }

            return embeddedResources;
        }

        public byte[] GetHtmlDataFromFile(string filename)
        {
            byte[] tempHtmlString = null;

            try
            {
                // The path is joined with a backslash rather than Path.Combine.
                // FileShare.ReadWrite lets the read succeed while another process holds the file
                // open for writing.
                using var stream = new FileStream($@"{FileLocation}\{filename}", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                // A zero-length file yields null, the same result as a missing file or any other
                // error caught below.
                if (stream.Length > 0)
                {
                    tempHtmlString = new byte[stream.Length];

                    using BinaryReader reader = new BinaryReader(stream);

                    reader.Read(tempHtmlString, 0, tempHtmlString.Length);
                }
            }
            catch(Exception ex)
            {
                _logger.Error("Error reading HTML file: " + ex);
                return tempHtmlString;
            }

            return tempHtmlString;
        }

        /// <summary>
        /// Copies all files of the source directory and its sub-directories
        /// to the target directory, overwriting existing files.
        /// </summary>
        /// <param name="embeddedDirectoryName"></param>
        /// <param name="destinationDirectoryName"></param>
        internal static void ReplaceEmbeddedDirectory(string embeddedDirectoryName, string destinationDirectoryName)
        {
            // Files of each directory are copied before the recursion into its sub-directories.
            // Destination files with no counterpart in the source are left in place.
            var sourceDir = new DirectoryInfo(embeddedDirectoryName);
            var subDirs = sourceDir.GetDirectories(); //Get every sub-directory
            if (!sourceDir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist: " + destinationDirectoryName);
            }
            if (!Directory.Exists(destinationDirectoryName))
            {
                Directory.CreateDirectory(destinationDirectoryName);
            }
            // Get the files in the source directory and copy to the destination directory
            var allFiles = sourceDir.GetFiles();
            for (var fileIndex = 0; fileIndex < allFiles.Length; fileIndex++)
            {
                var sourceFile = allFiles[fileIndex];
                var tempPath = Path.Combine(destinationDirectoryName, sourceFile.Name);
                sourceFile.CopyTo(tempPath, true);
            }

            // Above was just copying the current directory contents...BUT if there are SubDirectories, we need to delve into THOSE as well
            for (var subDirIndex = 0; subDirIndex < subDirs.Length; subDirIndex++)
            {
                var subDir = subDirs[subDirIndex];
                var tempDestinationSubDir = Path.Combine(destinationDirectoryName, subDir.Name);
                // Recursion ends at directories with no sub-directories. For example, a source
                // holding a.txt and a folder B yields the destination's a.txt first, then the
                // contents of the destination's B.
                ReplaceEmbeddedDirectory(subDir.FullName, tempDestinationSubDir);
            }
        }

        internal void CopyWebFileResources(string webDirectory)
        {
            //get the Assembly so that we can read form the embedded resources
            var sourceAssemby = Assembly.GetAssembly(typeof(ReadMe));
            //Get All Embedded Resources From Requested Assembly
            var resources = GetListOfEmbeddedFiles(sourceAssemby);
            //Holds a prefix of our current embedded Resource files/files path
            var prefix = $"{typeof(ReadMe).Namespace}.";
            //Holds all of our directories, that have to be looked at, for copy.
            List<string> directories;

            // Order matters: the loop below scans this list from the end, so deeper paths are
            // tested before their parents. Path.Combine joins parts with the platform separator,
            // which the loop turns back into dots to compare with resource names.
            directories = new List<string>
            {
                Path.Combine("Revited"),
                Path.Combine("Style"),
                Path.Combine("Scripts"),
                Path.Combine("Revited", "Resources"),
                Path.Combine("Revited", "Resources", "Style")
            };

            foreach (var directoryName in directories)
            {
                // Created up front so CopyFile can create files inside them; CreateDirectory does
                // nothing for a folder that already exists.
                Directory.CreateDirectory(Path.Combine(webDirectory, directoryName));
            }

            foreach (var resource in resources)
            {

                if (resource.IndexOf(prefix, StringComparison.Ordinal) != 0)
                {
                    continue;
                }
                // Example: a resource named with the ReadMe namespace followed by
                // .Revited.Resources.Style.main.css leaves Revited.Resources.Style.main.css here.
                // The last list entry matches first, so the file goes to
                // Revited\Resources\Style\main.css under webDirectory. A remainder such as
                // Scripts.lib.a.js matches only Scripts and lands as Scripts\lib.a.js, because
                // dots past a listed folder stay in the file name.
                var subResource = resource.Substring(prefix.Length);
                var dirFound = false;
                for (var i = directories.Count - 1; i >= 0; --i)
                {
                    var directoryName = directories[i];
                    //Walk the File to see if it is a sub directory of our current embedded resources...
                    if (subResource.StartsWith($"{directoryName.Replace(Path.DirectorySeparatorChar, '.')}.", StringComparison.Ordinal))
                    {
                        // The separator is replaced character for character, so
                        // directoryName.Length plus one skips exactly the dotted folder part and
                        // its trailing dot.
                        CopyFile(sourceAssemby, resource, Path.Combine(webDirectory, directoryName, subResource.Substring(directoryName.Length + 1)));
                        dirFound = true;
                        break;
                    }
                }
                if (!dirFound)
                {
                    // Resources outside every listed folder go to the root, with their whole
                    // dotted remainder as the file name, e.g. index.html.
                    CopyFile(sourceAssemby, resource, Path.Combine(webDirectory, subResource));
                }
            }
        }

        /// <summary>
        /// This method will copy the byte-for-byte source file and store it in the destination target
        /// </summary>
        private void CopyFile(Assembly sourceAssembly, string sourceResourcePath, string destinationFile)
        {
            // The old file is removed before reading, so if the resource cannot be read the
            // destination ends up absent rather than stale.
            if (File.Exists(destinationFile))
            {
                File.Delete(destinationFile);
            }
            byte[] tempArray = null;
            try
            {
                using (var stream = sourceAssembly.GetManifestResourceStream(sourceResourcePath))
                {
                    // GetManifestResourceStream returns null when no resource has that name.
                    // tempArray then stays null and the warning below ends the copy.
                    if (stream != null)
                    {
                        tempArray = new byte[stream.Length];
                        stream.Read(tempArray, 0, tempArray.Length);
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.Error("Error reading ActionPad resource: " + ex);
            }

            if (tempArray == null)
            {
                _logger.Warn("Binary array read in failed; please check to ensure file exists");
                return;
            }

            try
            {
                using (var outStream = File.Create(destinationFile))
                {
                    using (var reader = new BinaryWriter(outStream))
                    {
                        reader.Write(tempArray, 0, tempArray.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error writing ActionPad resource: " + ex);
                return;
            }
        }

        private static string GetTempHelpIpAddress()
        {
            // Fallback result when no adapter has an IPv4 address or when discovery throws.
            var ipAddress = NetworkInfo.DefaultIp;

            try
            {
                foreach (var adapterInfo in NetworkInfo.Adapters)
                {
                    // Get Number of Network IPs
                    if (adapterInfo.Ipv4Addresses.Count > 0)
                    {
                        // Normally only the first adapter with an IPv4 address sets this fallback.
                        // After that the value differs from DefaultIp, so later adapters leave it
                        // unchanged.
                        if (ipAddress == NetworkInfo.DefaultIp)
                        {
                            // Defaults to first Network Adapter, but will be over-writen if a valid IP Address is found.  
                            ipAddress = adapterInfo.Ipv4Addresses.First().Item1.ToString();
                        }

                        // HelpIP can be over-written above if the following code is successful with one of the adapter's Gateway IP addresses, 
                        // otherwise the default Gateway IP Address for this network will be used in the method.
                        var gatewayAddresses = adapterInfo.NetworkInterface.GetIPProperties().GatewayAddresses;
                        foreach (var gatewayAddr in gatewayAddresses)
                        {
                            try
                            {
                                var ping = new Ping();
                                // Ping.Send is synchronous, so each unreachable gateway blocks the
                                // calling thread until its ping times out. The first gateway that
                                // answers makes the method return this adapter's first IPv4
                                // address at once.
                                var reply = ping.Send(gatewayAddr.Address);

                                if (reply != null && reply.Status == IPStatus.Success)
                                {
                                    return adapterInfo.Ipv4Addresses.First().Item1.ToString();
                                }
                            }
                            catch
                            {
                                // Just continue in the ForEach loop and do nothing in this catch block
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Default ipAddress will be used if an exception is caught
            }
            return ipAddress;
        }

        private void Refresh()
        {
            var webServerIp = _defaultWebserverInterface;

            // A null or unparsable interface falls back to DefaultIp. Because of the next check,
            // an interface explicitly set to DefaultIp is also replaced by a discovered address.
            if (webServerIp == null || !IPAddress.TryParse(_defaultWebserverInterface, out _))
            {
                webServerIp = NetworkInfo.DefaultIp;
            }


            if (webServerIp == NetworkInfo.DefaultIp)
            {
                webServerIp = GetTempHelpIpAddress();

            }

            var oldHelpURL = ActionPadUrl;

            // Strings.ActionPadURL receives the address as format argument 0 and the port as
            // argument 1.
            ActionPadUrl = string.Format(Strings.ActionPadURL, webServerIp, _defaultWebserverPort);

            // The first successful format always counts as a change, because the old value is
            // null, so the event also fires on the initial computation.
            if (string.Compare(oldHelpURL, ActionPadUrl, StringComparison.Ordinal) != 0)
            {
                OnProjectUrlChanged();
            }
        }

        private void OnProjectUrlChanged()
        {
            ActionPadUrlChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NetworkInfo_Changed(object sender, EventArgs e)
        {
            // BeginInvoke only queues Refresh, so it and any ActionPadUrlChanged it raises run
            // later on the dispatcher thread. Without a current WPF Application, nothing is
            // queued.
            Application.Current?.Dispatcher?.BeginInvoke(new Action(Refresh));
        }
    }
}
