/*
 * Runs two independent countdowns measured in whole seconds, each firing its own output when it
 * reaches zero. OnTimerElapsed accepts at most one tick per second and decrements each active
 * countdown. When a countdown expires it fires the output, stops that countdown and reloads it
 * from its interval. OnPropertyChanged keeps the seconds already counted when an interval changes,
 * and OnDestroy detaches the block from the engine and show-file events. The factory hands its two
 * services to every block it creates.
 */
using Autofac;

using Torverex.Base.Utils;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.OldRenderEngine.Engine.Core;

using log4net;

using SympholightCore.Workflow.Engine;

using System;


namespace A
{
  internal partial class CounterBlock : CEM
  {
    private readonly IShowFileManager showFileManager;

    private readonly EngineCore engineCore;

    private long firstInterval;

    private long secondInterval;

    private long firstRemaining;

    private long secondRemaining;

    private bool firstCountdownActive;

    private bool secondCountdownActive;

    private long lastTickMicros;

    private readonly ILog log;

    protected override void OnDestroy()
    {
      base.OnDestroy();

      this.engineCore.Started -= new EventHandler(this.OY);
      this.showFileManager.FinishLoad -= new EventHandler(this.OY);
    }

    /// <summary>
    /// Changing an interval keeps the time already counted: interval 10 with 4 remaining has 6
    /// elapsed, so a new interval of 8 leaves 2. A new interval below the elapsed count leaves a
    /// negative remainder, which fires on the next tick.
    /// </summary>
    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      long elapsed;
      if (property.Descriptor == ZXM.xj)
      {
        elapsed = this.firstInterval - this.firstRemaining;
        this.firstInterval = (long)property.GetValue();

        this.firstRemaining = this.firstInterval - elapsed;
      }
      if (property.Descriptor == ZXM.M)
      {
        elapsed = this.secondInterval - this.secondRemaining;
        this.secondInterval = (long)property.GetValue();

        this.secondRemaining = this.secondInterval - elapsed;
      }
    }

    protected override void OnTimerElapsed(long eventTimeInMicros)
    {
      long now = HighResolutionCounter.Microseconds;

      // Ticks closer than 1,000,000 microseconds to the last accepted one are ignored; the next
      // window starts from the accepted tick's own time.
      if (now < this.lastTickMicros + 1000000)
      {
        return;
      }
      this.lastTickMicros = now;

      if (this.firstCountdownActive)
      {
        long remaining;

        remaining = this.firstRemaining - 1;
        this.firstRemaining = remaining;

        // Zero or below fires, which also covers remainders made negative by an interval change.
        if (remaining <= 0)
        {
          this.FireFirstOutput();

          this.firstCountdownActive = false;
          this.firstRemaining = this.firstInterval;
        }
      }
      if (this.secondCountdownActive)
      {
        long remaining;

        remaining = this.secondRemaining - 1;
        this.secondRemaining = remaining;

        if (remaining <= 0)
        {
          this.FireSecondOutput();

          this.secondCountdownActive = false;
          this.secondRemaining = this.secondInterval;
        }
      }
    }

    private void FireFirstOutput()
    {
      // Nothing fires when the output port has no connections.
      if (this.GetPort(ZXM.xg).Connections.Count > 0)
      {
        this.OY(ZXM.xg);
      }
    }

    private void FireSecondOutput()
    {
      if (this.GetPort(ZXM.D).Connections.Count > 0)
      {
        this.OY(ZXM.D);
      }
    }
  }

  internal sealed class CounterBlockFactory : RuntimeBlockFactory
  {
    private readonly IShowFileManager showFileManager;

    private readonly EngineCore engineCore;

    public CounterBlockFactory(IShowFileManager showFileManager, EngineCore engineCore)
      : base(ZXM.K)
    {
      this.showFileManager = showFileManager;
      this.engineCore = engineCore;
    }

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new CounterBlock(model, initializedNotifier, id, data, this.showFileManager, this.engineCore, scheduleMode, instanceId);
    }
  }
}
