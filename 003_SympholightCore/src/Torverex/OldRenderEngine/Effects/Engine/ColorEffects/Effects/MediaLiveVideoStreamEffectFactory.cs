// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; capturing the live video and the effect maths
// and buffers are not rebuilt.
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Contracts.Internal.Utils;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;
using Torverex.VideoInput.Contracts;
using Torverex.VideoInput.Contracts.Providers;

namespace Torverex.OldRenderEngine.Effects.Engine.ColorEffects.Effects
{
    /// <summary>
    /// Makes the runtime objects of live video effects.
    /// </summary>
    public sealed class MediaLiveVideoStreamEffectFactory : PlainContentObjectFactory
    {
        public MediaLiveVideoStreamEffectFactory(IValueBufferManager<ProPhotoColor> bufferManager, IDevicesManager devicesManager, IVideoSourceInterfaceTypes videoSourceInterfaceTypes)
            : base(MediaLiveVideoStreamEffect.Type)
        {
        }
    }
}
