using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects.Effects;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.VideoInput;
using Torverex.VideoInput.Contracts.Providers;
using Torverex.VideoInput.Contracts.SourcesManagement;
using Xunit;

namespace Sympholight.Tests.Content
{
    /// <summary>
    /// The media effects of the content model (video, bitmap, live video) as scripts and show
    /// files reach them.
    /// </summary>
    public class MediaEffectTests
    {
        [Fact]
        public void VideoEffectParametersChangeLiveThroughItsScriptingWrapper()
        {
            var design = new DesignTimeContent("Show");
            var engine = new EngineCore(design);
            // As the program registers it.
            engine.RuntimeContent.Register(new MediaVideoEffectFactory(new Torverex.Base.Utils.ValueBufferManager<Torverex.Scripting.Compatibility.ProPhotoColor>(16), null));
            Scripting.ContentObjectAccessor.RuntimeContent = engine.RuntimeContent;
            Scripting.ContentObjectAccessor.DesignTimeContent = design;

            var effect = design.CreateObject(MediaVideoEffect.Type);
            var runtime = engine.RuntimeContent.EnforceInstance(effect);
            var wrapper = Assert.IsType<Scripting.VideoEffect>(Scripting.ContentObjectAccessor.GetObject(effect.GetPropertyValue(BaseContentClass.PropertyIdentifier)));

            Assert.True(wrapper.Repeat);
            wrapper.GammaRed = 2.2;
            wrapper.FrameRate = 50.0;

            Assert.Equal(2.2, runtime.GetPropertyValue(MediaVideoEffect.PropertyGammaRed));
            Assert.Equal(50.0, runtime.GetPropertyValue(MediaVideoEffect.PropertyFps));
            // The show keeps its design values.
            Assert.Equal(1.0, effect.GetPropertyValue(MediaVideoEffect.PropertyGammaRed));
        }

        [Fact]
        public void LiveVideoSourceIsStoredByNameAndAnUnknownSourceReadsAsNone()
        {
            var type = new MediaVideoSourcePropertyType("MediaVideoSource");
            var camera = new LocalVideoCaptureDevice("Camera 1", "/dev/video0");
            var stored = new PersistentContentObjectProperty();
            IVideoSourceDescriptor read;
            bool pending;

            Assert.True(type.SaveValue(camera, stored));
            Assert.Equal("Camera 1", stored.Value);

            // Without the sources of this machine nothing can be found.
            Assert.True(type.LoadValue(stored, out read, out pending));
            Assert.Null(read);

            type.DescriptorProvider = new Sources(camera);
            Assert.True(type.LoadValue(stored, out read, out pending));
            Assert.Same(camera, read);
            Assert.False(pending);

            stored.Value = "Camera 2";
            Assert.True(type.LoadValue(stored, out read, out pending));
            Assert.Null(read);
        }

        private sealed class Sources : IVideoSourceDescriptorProvider
        {
            private readonly IVideoSourceDescriptor[] _sources;

            public Sources(params IVideoSourceDescriptor[] sources)
            {
                _sources = sources;
            }

            public IReadOnlyList<IVideoSourceDescriptor> GetVideoSources() => _sources;
        }
    }
}
