/*
 * Links a fade region view to its interpolation type and reports whether the region is enabled.
 */
using System;
using Torverex.Content.Model;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.ViewModel
{
    public interface IFadeRegion
    {
        Sympholight.Timeline.View.FadeRegion RegionView { get; set; }

        Torverex.Content.Model.InterpolationType Type { get; set; }

        bool IsEnabled { get;}
    }
}
