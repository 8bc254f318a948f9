using System;
using log4net;
using Torverex.Base;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.VideoInput.Contracts.Providers;
using Torverex.VideoInput.Contracts.SourcesManagement;
using System.Collections.Generic;

namespace Torverex.VideoInput
{
    /// <summary>
    /// The local video input of the core: on initialization it looks up the video capture devices
    /// of this machine; the live video effects show them.
    /// </summary>
    [SingletonService(typeof(IModuleManagement))]
    public sealed class VideoInputModule : IModuleManagement, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(VideoInputModule));

        private readonly IVideoSourceDescriptorProvider _descriptorProvider;

        public VideoInputModule(IVideoSourceDescriptorProvider descriptorProvider)
        {
            _descriptorProvider = descriptorProvider;
        }

        public string Name => "Video input";

        /// <summary>
        /// The capture devices found by the last initialization.
        /// </summary>
        public IReadOnlyList<IVideoSourceDescriptor> CaptureDevices { get; private set; } = new IVideoSourceDescriptor[0];

        public bool Initialize()
        {
            try
            {
                CaptureDevices = _descriptorProvider.GetVideoSources();
            }
            catch (Exception ex)
            {
                Log.Error("Video capture devices could not be listed", ex);
                return false;
            }

            foreach (var device in CaptureDevices)
                Log.Info("Video capture device: " + device);
            return true;
        }

        public bool Start()
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }

        public void Dispose()
        {
            CaptureDevices = new IVideoSourceDescriptor[0];
        }
    }
}
