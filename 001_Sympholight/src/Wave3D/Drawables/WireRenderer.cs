/*
 * Keeps one WireRenderData component and one entity for each wire chain of the current layout, and
 * rebuilds their meshes on a lowest-priority background thread. Refresh requests from the render
 * data itself, from moved layout items, from fixture lookups and from address changes all end in
 * OnRefreshRequested, which queues the item once under syncRoot and sets workSignal when work is
 * allowed. WorkerLoop drains that queue, calling CreateMesh with the current cancellation token.
 * LayoutChanging cancels the token and empties the queue, and LayoutChanged allows work again and
 * wakes the worker with a fresh token. Initialize adds the starting chains and subscribes to chain
 * and address changes, and Dispose removes the subscriptions and asks the worker to stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Torverex.Devices.Arrangement;
using Sympholight.Editor.AddressMapping;
using Sympholight.Interfaces.Wave3D.Config;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using Math = System.Math;
using Component = WaveEngine.Framework.Component;
namespace Sympholight.Wave3D.Drawables
{
    public class WireRenderer :  Component, IWireRenderer, IDisposable
    {
        private readonly IWaveCanvasConfiguration canvasConfiguration;
        /// <summary>
        /// Keyed by chain ID; renderData and entities always get the same key added and removed
        /// together in AddChains and RemoveChains.
        /// </summary>
        private readonly Dictionary<Guid, WireRenderData> renderData;
        private readonly Dictionary<Guid, Entity> entities;
        private readonly WireModel wireModel;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Pending mesh builds, guarded by syncRoot; OnRefreshRequested keeps each item in it at
        /// most once.
        /// </summary>
        private readonly Queue<WireRenderData> renderQueue;
        /// <summary>
        /// Manual-reset, so it stays set until the worker sees the queue empty, and one wake-up
        /// drains every item queued before that point.
        /// </summary>
        private readonly ManualResetEvent workSignal;
        private readonly Thread workerThread;
        private Layout currentLayout;
        private Entity rendererEntity;
        /// <summary>
        /// Volatile because Dispose writes it while the worker thread reads it in its loop.
        /// </summary>
        private volatile bool stopRequested;
        /// <summary>
        /// False while a layout is changing: OnRefreshRequested still queues items then, but it
        /// does not wake the worker until OnLayoutChanged sets this back to true.
        /// </summary>
        public volatile bool WorkAllowed = false;

#pragma warning disable CS0649

        [RequiredComponent]
        public Transform3D Transform3D;
#pragma warning restore CS0649
        /// <summary>
        /// The item the worker is building right now; OnLayoutChanging and the catch block in
        /// WorkerLoop also read or null it.
        /// </summary>
        private WireRenderData currentRenderData = null;
        /// <summary>
        /// Swapped for a new source whenever a wake-up finds it cancelled, since a cancelled source
        /// cannot be reused.
        /// </summary>
        private CancellationTokenSource cancellationSource = new CancellationTokenSource();
        private bool disposed = false;
        private bool render;
        /// <summary>
        /// Wraps renderData so WiresRenderData shows its live contents without letting callers
        /// change them.
        /// </summary>
        private readonly ReadOnlyDictionary<Guid, WireRenderData> readOnlyRenderData;
        /// <summary>
        /// Registers itself as the address editor's wire renderer and starts the worker, which
        /// blocks on the unset signal until the first refresh. Chains are not added here;
        /// Initialize adds them.
        /// </summary>
        public WireRenderer(IWaveCanvasConfiguration configuration)
        {
            canvasConfiguration = configuration;
            // A current layout must exist at this point, because its events are subscribed
            // directly below.
            currentLayout = canvasConfiguration.Editors.LayoutEditor.CurrentLayout;
            wireModel = canvasConfiguration.Models.WireModel;
            canvasConfiguration.Editors.AddressEditor.WireRenderer = this;
            renderData = new Dictionary<Guid, WireRenderData>();
            readOnlyRenderData = new ReadOnlyDictionary<Guid, WireRenderData>(renderData);
            entities = new Dictionary<Guid, Entity>();
            Render = true;
            WorkAllowed = true;
            canvasConfiguration.Editors.LayoutEditor.CurrentLayoutChanged += OnCurrentLayoutChanged;
            // The OnCurrentLayoutChanged call at the end removes these three handlers and adds
            // them again for the same layout, so each stays attached only once.
            currentLayout.LayoutChanging += OnLayoutChanging;
            currentLayout.LayoutChanged += OnLayoutChanged;
            currentLayout.LayoutElementsMoved += OnLayoutElementsMoved;
            renderQueue = new Queue<WireRenderData>();
            workerThread = new Thread(WorkerLoop)
            {
                Priority = ThreadPriority.Lowest,
                Name = "Wire Renderer Worker Thread"
            };
            // Created before Start, so the worker's first WaitOne finds the event.
            workSignal = new ManualResetEvent(false);
            stopRequested = false;
            workerThread.Start();
            OnCurrentLayoutChanged(this, new PropertyChangedEventArgs("WaveCanvasModel"));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    canvasConfiguration.Models.WireModel.ChainsChanged -= OnChainsChanged;
                    canvasConfiguration.Editors.LayoutEditor.CurrentLayoutChanged -= OnCurrentLayoutChanged;
                    canvasConfiguration.Editors.AddressEditor.AddressesChanged -= OnAddressesChanged;
                    if (currentLayout != null)
                    {
                        currentLayout.LayoutChanging -= OnLayoutChanging;
                        currentLayout.LayoutChanged -= OnLayoutChanged;
                        currentLayout.LayoutElementsMoved -= OnLayoutElementsMoved;
                    }

                    // The stop flag is set before the signal so that the woken worker leaves at
                    // its check right after WaitOne instead of draining the queue.
                    stopRequested = true;
                    cancellationSource.Dispose();
                    workSignal.Set();
                    workSignal.Dispose();
                    currentRenderData?.Dispose();
                    currentRenderData = null;
                    // Reset(false) here clears the maps and removes entities without re-adding
                    // the chains of the wire model.
                    Reset(false);
                }

                disposed = true;
            }
        }
        public bool Render
        {
            get => render;
            set => render = value;
        }
        public ReadOnlyDictionary<Guid, WireRenderData> WiresRenderData
        {
            get { return readOnlyRenderData; }
        }

        /// <summary>
        /// Looks up the chain whose wire starts at the fixture, or else ends at it, and queues that
        /// chain for a rebuild. Nothing happens if no wire touches the fixture or its chain has no
        /// render data, for example because the chain belongs to another layout.
        /// </summary>
        public void RefreshRenderDataForFixture(Guid fixtureGuid)
        {
            var wire = wireModel.GetWireFromSource(fixtureGuid) ?? wireModel.GetWireFromTarget(fixtureGuid);
            if (wire == null)
            {
                return;
            }
            if (renderData.TryGetValue(wire.Chain.ID, out var value))
            {
                OnRefreshRequested(value, new EventArgs());
            }
        }

        /// <summary>
        /// Handlers are removed before the maps are cleared so that dropped render data no longer
        /// reaches the queue through its event. With reAddItems, every chain of the wire model is
        /// passed to AddChains, which keeps only the ones on the current layout.
        /// </summary>
        public void Reset(bool reAddItems = true)
        {
            foreach (WireRenderData renderDataValue in renderData.Values)
            {
                renderDataValue.RefreshRequested -= OnRefreshRequested;
            }
            renderData.Clear();
            foreach (Entity entityValue in entities.Values)
            {
                canvasConfiguration.Core.EntityManager.Remove(entityValue);
            }
            entities.Clear();
            if (reAddItems)
            {
                AddChains(wireModel.Chains.ToArray());
            }
        }
        /// <summary>
        /// Builds the host entity with its own Transform3D, which fills the RequiredComponent
        /// field, and names it with MyScene.GetID().
        /// </summary>
        public Entity CreateEntity()
        {
            rendererEntity = new Entity("WireRenderEntity" + MyScene.GetID())
                .AddComponent(new Transform3D()).AddComponent(this);
            return rendererEntity;
        }

        /// <summary>
        /// The current chains are added first, and only then is the component subscribed to chain
        /// and address changes, so later chains arrive through OnChainsChanged.
        /// </summary>
        protected override void Initialize()
        {
            AddChains(wireModel.Chains.ToArray());
            canvasConfiguration.Models.WireModel.ChainsChanged += OnChainsChanged;
            canvasConfiguration.Editors.AddressEditor.AddressesChanged += OnAddressesChanged;
        }
        /// <summary>
        /// Moves the three layout subscriptions from the old layout to the new one; a null new
        /// layout leaves none attached. Existing render data is not rebuilt here.
        /// </summary>
        private void OnCurrentLayoutChanged(object sender, EventArgs e)
        {
            if (currentLayout != null)
            {
                currentLayout.LayoutChanging -= OnLayoutChanging;
                currentLayout.LayoutChanged -= OnLayoutChanged;
                currentLayout.LayoutElementsMoved -= OnLayoutElementsMoved;
            }
            currentLayout = canvasConfiguration.Editors.LayoutEditor.CurrentLayout;
            if (currentLayout != null)
            {
                currentLayout.LayoutChanging += OnLayoutChanging;
                currentLayout.LayoutChanged += OnLayoutChanged;
                currentLayout.LayoutElementsMoved += OnLayoutElementsMoved;
            }
        }

        /// <summary>
        /// AffectedItems holds indices into currentLayout.Elements, and elements that are not a
        /// LayoutItem are skipped. For example, if items 2 and 5 move and both are ends of one
        /// chain, the second request finds that chain already queued and adds nothing.
        /// </summary>
        private void OnLayoutElementsMoved(object sender, LayoutElementsChangedEventArgs e)
        {
            IList<int> affectedItems = e.AffectedItems;
            for (int i = 0; i < affectedItems.Count; i++)
            {
                int index = affectedItems[i];
                if (currentLayout.Elements[index] is LayoutItem layoutItem)
                {
                    var wire = wireModel.GetWireFromSource(layoutItem.Id) ?? wireModel.GetWireFromTarget(layoutItem.Id);
                    if (wire != null && renderData.TryGetValue(wire.Chain.ID, out var value))
                    {
                        OnRefreshRequested(value, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Stops mesh work before the layout changes by cancelling the token that CreateMesh
        /// receives and emptying the queue. This happens only in the Running state; while the
        /// worker blocks in WaitOne its state is WaitSleepJoin, so the queue is kept and resumes
        /// after LayoutChanged.
        /// </summary>
        private void OnLayoutChanging(object sender, EventArgs e)
        {
            WorkAllowed = false;
            if (workerThread.ThreadState == ThreadState.Running)
            {
                cancellationSource.Cancel();
                lock (syncRoot)
                {
                    renderQueue.Clear();
                    // Nulling this makes the catch block in WorkerLoop skip requeueing the build
                    // that was cancelled here.
                    currentRenderData = null;
                }
            }
        }
        /// <summary>
        /// Wakes the worker only if items were queued during the change. A cancelled source is
        /// replaced first so that the resumed builds do not start already cancelled.
        /// </summary>
        private void OnLayoutChanged(object sender, EventArgs e)
        {
            WorkAllowed = true;
            if (renderQueue.Count > 0)
            {
                if (cancellationSource.IsCancellationRequested)
                {
                    cancellationSource.Dispose();
                    cancellationSource = new CancellationTokenSource();
                }
                workSignal.Set();
            }
        }
        private void WorkerLoop()
        {
            while (!stopRequested)
            {
                workSignal.WaitOne();
                if (stopRequested)
                {
                    break;
                }
                // The token is read once per wake-up and used for every build drained in that
                // pass.
                CancellationToken token = cancellationSource.Token;
                try
                {
                    while (true)
                    {
                        bool flag;
                        lock (syncRoot)
                        {
                            flag = renderQueue.Count > 0;
                            if (flag)
                            {
                                currentRenderData = renderQueue.Dequeue();
                                // Set under the lock before the build starts outside it.
                                currentRenderData.Status = WireRenderStatus.Updating;
                            }
                            else
                            {
                                // The signal is reset only after a full drain, under the lock that
                                // saw the queue empty, so a refresh queued after that sets it again.
                                workSignal.Reset();
                            }
                        }
                        if (flag)
                        {
                            // Built outside the lock so that new refreshes can be queued while a
                            // mesh is being created.
                            currentRenderData.CreateMesh(token);
                            currentRenderData = null;
                            continue;
                        }
                        break;
                    }
                }
                catch
                {
                    // An item that failed or was cancelled mid-build goes back on the queue so a
                    // later wake-up retries it. The signal is reset with it, so the worker waits
                    // for that wake-up instead of retrying at once.
                    if (currentRenderData != null)
                    {
                        lock (syncRoot)
                        {
                            renderQueue.Enqueue(currentRenderData);
                            currentRenderData = null;
                            workSignal.Reset();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs both as the RefreshRequested handler and as a direct call with the render data as
        /// sender. Contains collapses repeats, so three refreshes of one chain before the worker
        /// runs give one build. An item being built has already left the queue, so a refresh during
        /// its build queues it again.
        /// </summary>
        private void OnRefreshRequested(object sender, EventArgs e)
        {
            var wireRenderData = (WireRenderData)sender;
            if (wireRenderData == null)
            {
                return;
            }
            lock (syncRoot)
            {
                if (!renderQueue.Contains(wireRenderData))
                {
                    renderQueue.Enqueue(wireRenderData);
                }
            }
            // No wake-up while WorkAllowed is false; in that case OnLayoutChanged sets the signal
            // later.
            if (WorkAllowed && renderQueue.Count > 0)
            {
                if (cancellationSource.IsCancellationRequested)
                {
                    cancellationSource.Dispose();
                    cancellationSource = new CancellationTokenSource();
                }
                workSignal.Set();
            }
        }

        /// <summary>
        /// Ignored while a file is loading. Updated removes and then re-adds the new chains by ID,
        /// so each gets fresh render data and a new entity.
        /// </summary>
        private void OnChainsChanged(object sender, ChainEventArgs e)
        {
            if (canvasConfiguration.Core.App.ShowFileIsLoading)
            {
                return;
            }
            List<IChain> list = null;
            if (e.NewChains != null)
            {
                list = e.NewChains.ToList();
            }
            List<IChain> list2 = null;
            if (e.OldChains != null)
            {
                list2 = e.OldChains.ToList();
            }
            switch (e.Action)
            {
                case ChainAction.Added:
                    AddChains(list?.ToArray());
                    break;
                case ChainAction.Removed:
                    RemoveChains(list2?.ToArray());
                    break;
                case ChainAction.Updated:
                    RemoveChains(list?.ToArray());
                    AddChains(list?.ToArray());
                    break;
                // Drops every entity and all render data without re-adding chains, unlike Reset().
                case ChainAction.Reset:
                    foreach (KeyValuePair<Guid, Entity> item in entities)
                    {
                        base.EntityManager.Remove(item.Value);
                    }
                    foreach (KeyValuePair<Guid, WireRenderData> item2 in renderData)
                    {
                        item2.Value.RefreshRequested -= OnRefreshRequested;
                    }
                    renderData.Clear();
                    entities.Clear();
                    break;
            }
        }
        /// <summary>
        /// Only ValueUpdated actions matter; each new wire whose chain has render data asks it for
        /// a new mesh.
        /// </summary>
        private void OnAddressesChanged(object sender, WireEventArgs e)
        {
            if (!e.Action.Equals(WireAction.ValueUpdated))
            {
                return;
            }
            foreach (var newWire in e.NewWires)
            {
                if (renderData.TryGetValue(newWire.ChainID, out var value))
                {
                    value.RequestRefresMesh();
                }
            }
        }

        /// <summary>
        /// Only chains on the current layout are taken. A chain ID that is already known only asks
        /// for a new mesh; a new one gets render data with the handler attached, its own entity
        /// added to the entity manager, and a first mesh request.
        /// </summary>
        private void AddChains(params IChain[] chains)
        {
            if (chains == null)
            {
                return;
            }
            for (int i = 0; i < chains.Length; i++)
            {
                IChain chain = chains[i];
                if (chain.Layout == currentLayout)
                {
                    if (renderData.TryGetValue(chain.ID, out var value))
                    {
                        value.RequestRefresMesh();
                        continue;
                    }
                    value = new WireRenderData(chain, this, canvasConfiguration.Editors.LayoutLayerManager);
                    value.RefreshRequested += OnRefreshRequested;
                    Entity entity = new Entity("WireRenderEntity" + chain.ID).AddComponent(new Transform3D()).AddComponent(value);
                    renderData.Add(chain.ID, value);
                    entities.Add(chain.ID, entity);
                    canvasConfiguration.Core.EntityManager.Add(entity);
                    value.RequestRefresMesh();
                }
            }
        }

        /// <summary>
        /// A chain is removed only when both maps hold its ID, so unknown IDs, such as chains of
        /// another layout, are skipped. The handler is removed first, so the dropped render data no
        /// longer reaches the queue through its event.
        /// </summary>
        private void RemoveChains(params IChain[] chains)
        {
            if (chains == null)
            {
                return;
            }
            for (int i = 0; i < chains.Length; i++)
            {
                Guid iD = chains[i].ID;
                if (renderData.TryGetValue(iD, out var value) && entities.TryGetValue(iD, out var value2))
                {
                    value.RefreshRequested -= OnRefreshRequested;
                    canvasConfiguration.Core.EntityManager.Remove(value2);
                    renderData.Remove(iD);
                    entities.Remove(iD);
                }
            }
        }
    }
}
