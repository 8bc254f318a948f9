using WaveEngine.Common.Math;

namespace Sympholight.Interfaces.Wave3D.Tools
{
    /// <summary>
    /// The scene's tool manager as the property editor sees it: the centre the selection is
    /// rotated about.
    /// </summary>
    public interface ISceneToolManager
    {
        Vector3 RotationCenter
        {
            get;
        }

        bool IsEnabled { get; set; }

        ITool SelectedTool { get; }

        void UpdateIsEffectFrameEditable(bool isResize);
    }
}
