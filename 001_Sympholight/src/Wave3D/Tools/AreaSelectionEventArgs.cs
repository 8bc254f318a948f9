/*
 * Carries the mouse state captured when an area selection happens, handing it to event handlers
 * through a read-only property set once at construction.
 */
using System;
using Torverex.Base.Data.Arrangement;
using Sympholight.Commands.Layouts;
using Torverex.Devices.Arrangement;
using WaveEngine.Adapter;
using WaveEngine.Common.Attributes;
using WaveEngine.Common.Input;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Tools
{
    public class AreaSelectionEventArgs : EventArgs
    {
        private readonly MouseState _mouseState;

        public AreaSelectionEventArgs(MouseState mouseState)
        {
            _mouseState = mouseState;
        }

        public MouseState MouseState { get { return _mouseState; } }
    }
}
