// Stand-in for the product's renderer (Torverex.OldRenderEngine): a render pipeline holds the
// sequencer that plays the content through it; mixing the output into device channels (the
// channel managers) is not rebuilt here: the pipeline holds the DALI channels managers, empty.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.OldRenderEngine.Dali.Engine;
using Torverex.OldRenderEngine.Engine.Channels;
using Torverex.OldRenderEngine.Engine.Core;

namespace Torverex.OldRenderEngine.Engine
{
    /// <summary>
    /// A render pipeline of the engine (the output, the set-up, a preview) with its own sequencer
    /// over the engine's runtime content.
    /// </summary>
    public class ContentRenderPipeline
    {
        public ContentRenderPipeline(string name, EngineCore engine)
        {
            Name = name;
            Sequencer = new Torverex.OldRenderEngine.Sequencer.Engine.Sequencer(engine.RuntimeContent);
        }

        public string Name { get; }

        public Torverex.OldRenderEngine.Sequencer.Engine.Sequencer Sequencer { get; }

        /// <summary>
        /// The channels managers the pipeline mixes its output into.
        /// </summary>
        public ReadOnlyCollection<ChannelsManager> ChannelsManagers { get; } =
            new List<ChannelsManager> { new DaliBallastChannelsManager(), new DaliInputChannelsManager() }.AsReadOnly();

        /// <summary>
        /// The pipeline's live channels of the function class.
        /// </summary>
        public LiveModelChannelsManager<T> GetLiveModelChannelsManager<T>(IDeviceFunctionClass functionClass)
        {
            return new LiveModelChannelsManager<T>(functionClass);
        }

        /// <summary>
        /// Forgets the factories of the channel managers that mix the pipelines' output; the
        /// stand-in has none.
        /// </summary>
        public static void ClearChannelManagerFactories()
        {
        }
    }
}
