using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Xunit;

namespace Sympholight.Tests.Http
{
    /// <summary>
    /// The UPnP value service reads and sets runtime values as text. (Its SOAP envelopes declare
    /// namespace prefixes from hidden strings, which are no XML names here, so the service itself
    /// answers 500.)
    /// </summary>
    public class UpnpValueServiceTests
    {
        private readonly DesignTimeContent design = new DesignTimeContent("Show");
        private readonly EngineCore engine;

        public UpnpValueServiceTests()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            engine = new EngineCore(design);
            engine.RuntimeContent.Register(new SequenceFactory());
        }

        [Fact]
        public void ValuesConvertToAndFromInvariantText()
        {
            var sequence = design.CreateObject(Sequence.Type);
            var runtime = engine.RuntimeContent.GetInstance(sequence.ID, true);
            var opacity = runtime.FindPropertyByIdentifier("Opacity");
            var state = runtime.GetProperty(Sequence.PropertyPlaybackState);

            Assert.True(opacity.TryParse("12.25"));
            Assert.Equal("12.25", opacity.GetTextValue());
            Assert.False(opacity.TryParse("12,5x"));
            Assert.Equal(12.25f, opacity.Value);
            Assert.True(opacity.TryParse(null));
            Assert.Equal(0f, opacity.Value);

            Assert.True(state.TryParse(PlaybackState.Paused.ToString().ToLowerInvariant()));
            Assert.Equal(PlaybackState.Paused, state.Value);
        }
    }
}
