/*
 * Event arguments pairing an ExternalDaliLine engine with whether it was Added or Removed; both
 * values come in through the constructor but stay publicly settable afterwards.
 */
using System;
namespace A
{
  internal class ExternalLineEventArgs : EventArgs
  {
    private SympholightCore.DaliSL.ExternalDaliLine externalLineEngine;
    private ExternalLineEventArgs.ExternalLineEventType eventType;

    public ExternalLineEventArgs(ExternalLineEventArgs.ExternalLineEventType eventType, SympholightCore.DaliSL.ExternalDaliLine externalLineEngine)
    {
      this.EventType = eventType;
      this.ExternalLineEngine = externalLineEngine;
    }

    public SympholightCore.DaliSL.ExternalDaliLine ExternalLineEngine
    {
      get
      {
        return this.externalLineEngine;
      }
      set
      {
        this.externalLineEngine = value;
      }
    }

    public ExternalLineEventArgs.ExternalLineEventType EventType
    {
      get
      {
        return this.eventType;
      }
      set
      {
        this.eventType = value;
      }
    }

    /// <summary>
    /// Only two kinds exist, so a handler reads EventType to learn whether ExternalLineEngine
    /// arrived or left.
    /// </summary>
    public enum ExternalLineEventType
    {
      Added,
      Removed,
    }
  }
}
