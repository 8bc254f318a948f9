/*
 * Merges a new selection of layout elements, optionally with an old selection passed in, and
 * returns the resulting list.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.Tools
{
    public interface ISelection3DMerger:IDisposable
    {
        IList<LayoutElement> Merge(IList<LayoutElement> newSelection);

        IList<LayoutElement> Merge(IList<LayoutElement> oldSelection, IList<LayoutElement> newSelection);
    }
}
