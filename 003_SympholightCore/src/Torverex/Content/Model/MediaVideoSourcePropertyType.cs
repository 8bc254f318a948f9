using System.Linq;
using Torverex.Contracts.Internal.Content;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.VideoInput.Contracts;
using Torverex.VideoInput.Contracts.Providers;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The type of a property holding a live video source. The file holds the source's name;
    /// reading it looks the source up among those the descriptor provider (set by the program at
    /// start) knows on this machine.
    /// </summary>
    public class MediaVideoSourcePropertyType : ContentObjectPropertyType<IVideoSourceDescriptor, IVideoSourceDescriptor>
    {
        public MediaVideoSourcePropertyType(string name)
            : base(name)
        {
        }

        public IVideoSourceInterfaceTypes VideoSourceInterfaceTypes { get; set; }

        public IVideoSourceDescriptorProvider DescriptorProvider { get; set; }

        public ISystemModel SystemModel { get; set; }

        public override IVideoSourceDescriptor ToRuntimeValue(IVideoSourceDescriptor value, RuntimeContent content)
        {
            return value;
        }

        public override bool SaveValue(IVideoSourceDescriptor value, IPersistentContentObjectProperty target)
        {
            target.Value = value == null ? null : value.ToString();
            return true;
        }

        /// <summary>
        /// A name no source of this machine has reads as no source.
        /// </summary>
        public override bool LoadValue(IPersistentContentObjectProperty source, out IVideoSourceDescriptor value, out bool pending)
        {
            pending = false;
            value = null;
            if (string.IsNullOrEmpty(source.Value) || DescriptorProvider == null)
            {
                return true;
            }
            value = DescriptorProvider.GetVideoSources().FirstOrDefault(s => s.ToString() == source.Value);
            return true;
        }
    }
}
