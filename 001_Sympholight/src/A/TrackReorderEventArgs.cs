/*
 * Carries the layer being moved and the index it should move to for a track reorder; both are
 * fixed at construction.
 */
using Sympholight.Timeline.ViewModel;
using System;

namespace A
{
    internal sealed class TrackReorderEventArgs : EventArgs
    {
        private readonly ILayerContent layer;
        private readonly int index;

        public TrackReorderEventArgs(ILayerContent layer, int index)
        {
            this.layer = layer;
            this.index = index;
        }

        public ILayerContent Layer
        {
            get { return this.layer; }
        }

        public int Index
        {
            get { return this.index; }
        }
    }
}
