using System;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The selection context of the matrix create tool, which the 3D selection manager uses while
    /// that tool is picked. Written here from the tool; placing a matrix of fixtures by mouse is in
    /// no file of this tree, so its mouse handlers do nothing.
    /// </summary>
    internal sealed class Selection3DMatrixCreateContext : ISelection3DContext, IDisposable
    {
        public Selection3DMatrixCreateContext(IWaveCanvasConfiguration configuration, MatrixCreateTool tool)
        {
        }

        public bool ForceDrag => false;

        public bool SelectionAllowed => false;

        public void Dispose()
        {
        }

        public void OnSelected(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnMouseEnter(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnMouseLeave(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDragStart(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDraging(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDragFinish(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnDragCancel(object sender, EntitySelectionEventArgs args)
        {
        }

        public void OnAreaSelectionStart(object sender, AreaSelectionEventArgs args)
        {
        }

        public void OnAreaSelectionChanged(object sender, AreaSelectionEventArgs args)
        {
        }

        public void OnAreaSelectionFinish(object sender, AreaSelectionEventArgs args)
        {
        }

        public void OnAreaSelectionCancel(object sender, AreaSelectionEventArgs args)
        {
        }
    }
}
