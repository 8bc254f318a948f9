using System.Collections.Generic;
using Torverex.Contracts.Internal.KeyValueStore;

namespace Sympholight
{
    /// <summary>
    /// The texts the distributed lighting settings show for the render targets, both ways. The
    /// product's display texts are not in this tree: each text is the target's name.
    /// </summary>
    public static class RenderTargetConverter
    {
        public static readonly string LiveContent = RenderTarget.LiveContent.ToString();
        public static readonly string PreviewContent = RenderTarget.PreviewContent.ToString();
        public static readonly string TestingContent = RenderTarget.TestingContent.ToString();

        public static readonly Dictionary<RenderTarget, string> TargetToStringMapping = new Dictionary<RenderTarget, string>
        {
            { RenderTarget.LiveContent, LiveContent },
            { RenderTarget.PreviewContent, PreviewContent },
            { RenderTarget.TestingContent, TestingContent }
        };

        public static readonly Dictionary<string, RenderTarget> StringToTargetMapping = new Dictionary<string, RenderTarget>
        {
            { LiveContent, RenderTarget.LiveContent },
            { PreviewContent, RenderTarget.PreviewContent },
            { TestingContent, RenderTarget.TestingContent }
        };
    }
}
