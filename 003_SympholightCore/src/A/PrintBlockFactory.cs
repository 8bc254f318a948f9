/*
 * Gathers a message and a log level for printing, each from a block property when one exists and
 * otherwise from a connected data port. Both helpers take the caller's waiting list by reference
 * and replace it only when their port reports pending blocks. A later call without pending blocks
 * therefore keeps what an earlier one set. The factory is a shared instance that creates one block
 * per call.
 */
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Engine;
using System;
using System.Collections.Generic;


namespace A
{
  internal sealed class PrintBlock : RuntimeBlock
  {
    private readonly RuntimeDataPort<string> textPort;

    public PrintBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
      : base(model, initializedNotifier, WXM.K, id, data, scheduleMode, instanceId, null)
    {
      this.textPort = this.GetPort<string, string>(WXM.yt);
    }

    private string GetMessage(ref List<RuntimeBlock> waitingForBlocks)
    {
      string message;
      RuntimeBlockProperty<string> messageProperty = this.ZY(WXM.ys.PropertyDescriptor) as RuntimeBlockProperty<string>;
      // A string property found for the message takes priority over the port.
      if (messageProperty != null)
      {
        message = messageProperty.Value;
      }
      else
      {
        var messagePort = (RuntimeDataPort<string>)this.GetPort(WXM.ys.PortDescriptor);
        messagePort.GetValue(messagePort, out message, out List<RuntimeBlock> pendingBlocks);
        if (pendingBlocks != null)
        {
          waitingForBlocks = new List<RuntimeBlock>(pendingBlocks);
        }
      }

      // A null or empty message, including one read while blocks are still pending, is replaced by
      // a fallback text.
      if (string.IsNullOrEmpty(message))
      {
        message = OPS.K(106327);
      }

      return message;
    }

    private LogLevel GetLogLevel(ref List<RuntimeBlock> waitingForBlocks)
    {
      // Message is the level used when nothing below selects another.
      LogLevel logLevel = LogLevel.Message;
      RuntimeBlockProperty<LogLevel> logLevelProperty = this.ZY(WXM.D.PropertyDescriptor) as RuntimeBlockProperty<LogLevel>;
      if (logLevelProperty != null)
      {
        logLevel = logLevelProperty.Value;
      }
      else
      {
        // The level arrives on the port as text, not as a LogLevel.
        var logLevelPort = (RuntimeDataPort<string>)this.GetPort(WXM.D.PortDescriptor);
        logLevelPort.GetValue(logLevelPort, out string levelText, out List<RuntimeBlock> pendingBlocks);
        if (pendingBlocks != null)
        {
          waitingForBlocks = new List<RuntimeBlock>(pendingBlocks);
        }
        else if (levelText != null)
        {
          // Checked in order with case-insensitive substring matching, so the first text found
          // anywhere in the level text wins; text that matches none keeps Message.
          if (levelText.IndexOf(OPS.K(106340), StringComparison.OrdinalIgnoreCase) >= 0)
          {
            logLevel = LogLevel.Debug;
          }
          else if (levelText.IndexOf(OPS.K(106351), StringComparison.OrdinalIgnoreCase) >= 0)
          {
            logLevel = LogLevel.Message;
          }
          else if (levelText.IndexOf(OPS.K(106366), StringComparison.OrdinalIgnoreCase) >= 0)
          {
            logLevel = LogLevel.Warning;
          }
          else if (levelText.IndexOf(OPS.K(106381), StringComparison.OrdinalIgnoreCase) >= 0)
          {
            logLevel = LogLevel.Error;
          }
        }
      }

      return logLevel;
    }
  }

  internal sealed class PrintBlockFactory : RuntimeBlockFactory
  {
    private PrintBlockFactory()
      : base(WXM.K)
    {
    }

    public static PrintBlockFactory Instance = new PrintBlockFactory();

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new PrintBlock(model, initializedNotifier, id, data, scheduleMode, instanceId);
    }
  }
}
