/*
 * A disposable wire renderer with a render switch, render data for each GUID, entity creation, and
 * refresh for each fixture. It also has a reset whose reAddItems parameter defaults to true.
 */
using System;
using System.Collections.ObjectModel;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Managers;

namespace Sympholight.Wave3D.Drawables
{
    public interface IWireRenderer : IDisposable
    {
        bool Render { get; set; }

        ReadOnlyDictionary<Guid, WireRenderData> WiresRenderData { get; }

        Entity CreateEntity();
        void Reset(bool reAddItems = true);
        void RefreshRenderDataForFixture(Guid fixtureGuid);
    }
}
