/*
 * Event data that carries an external cooperation session state to handlers.
 */
using System;
using A;

namespace SympholightCore.Cooperation;

internal sealed class CooperationSessionStateEventArgs : EventArgs
{
  private readonly LOB.WOB _state;

  public CooperationSessionStateEventArgs(LOB.WOB externalCooperationSessionState)
  {
    _state = externalCooperationSessionState;
  }

  public LOB.WOB State => _state;
}
