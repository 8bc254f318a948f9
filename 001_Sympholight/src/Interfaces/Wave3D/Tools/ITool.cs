/*
 * Declares a disposable scene tool that exposes its selected entity, transform, selection
 * arguments and context, and takes selection and highlight requests.
 */
using System;
using Sympholight.Wave3D.Tools;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Interfaces.Wave3D.Tools
{
    public interface ITool : IDisposable
    {
        bool FixedToolSize
        {
            get;
        }

        Entity SelectedEntity
        {
            get;
        }

        Transform3D Transform
        {
            get;
        }

        EntitySelectionEventArgs EntitySelectionEventArgs
        {
            get;
        }

        ISelection3DContext Context
        {
            get;
        }

        /// <summary>
        /// Both methods take the same EntitySelectionEventArgs type that the Selection3DManager
        /// events carry.
        /// </summary>
        void SelectEntity(EntitySelectionEventArgs newArgs);

        void HighlightEntity(EntitySelectionEventArgs args);
    }
}
