/*
 * Holds the view state for one sequence: a fixed sequence id plus a scroll offset, a zoom factor
 * in time units per pixel and the selected layout, each a plain field behind a pass-through
 * property.
 */
using System;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    ///   Scene specific information
    /// </summary>
    internal sealed class TimelineScene
    {
        private readonly Guid _sequenceId;
        private long _offset;
        private double _timeUnitsPerPixel;
        private Torverex.Devices.Arrangement.Layout _selectedLayout;

        public TimelineScene(Guid id)
        {
            _sequenceId = id;
            Offset = 0;
            // A new scene starts at offset 0 with 0.10 time units per pixel, so 1000 pixels span
            // 100 time units, and has no layout selected.
            TimeUnitsPerPixel = 0.10;

            SelectedLayout = null;
        }

        public Guid SequenceId
        {
            get
            {
                return _sequenceId;
            }
        }

        public long Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        public double TimeUnitsPerPixel
        {
            get
            {
                return _timeUnitsPerPixel;
            }
            set
            {
                _timeUnitsPerPixel = value;
            }
        }

        public Torverex.Devices.Arrangement.Layout SelectedLayout
        {
            get
            {
                return _selectedLayout;
            }
            set
            {
                _selectedLayout = value;
            }
        }
    }
}
