/*
 * Keeps the instances manager in step with the cooperation model as the model changes. Before a
 * change, it removes the model's cooperation devices from the instances manager, then resets the
 * model, and also resets the cooperation manager if cooperation is enabled. On resynchronize, it
 * adds those devices back as system devices. Both bool methods always return true.
 */
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation;


internal sealed class CooperationModelObserver : IModelObserver
{
  private readonly CooperationModel _model;

  private readonly InstancesManager _instancesManager;

  public CooperationModelObserver(CooperationModel model, InstancesManager instancesManager)
  {
    _model = model;
    _instancesManager = instancesManager;
  }

  public void BeforePrepareModelChange()
  {
  }

  public void PrepareModelChange()
  {

    // This call takes the model's current device list, so it runs before the model is reset.
    _instancesManager.RemoveShowDeviceSympholight(_model.CooperationDevices);
    _model.Reset();
    // The cooperation manager is reset only while cooperation is enabled.
    if (_instancesManager.cooperationManager.IsCooperationEnabled)
    {
      _instancesManager.cooperationManager.Reset();
    }
  }

  public bool Resynchronize()
  {
    // If there are no cooperation devices, return true
    if (_model.CooperationDevices.Count == 0)
    {
      return true;
    }

    _instancesManager.AddSystemDevices(_model.CooperationDevices);

    return true;
  }

  public bool PrepareSaveToStream()
  {
    return true;
  }

  public void NotifySaveToStreamCompleted()
  {
  }

  public void NotifyResynchronizeCompleted()
  {
  }
}
