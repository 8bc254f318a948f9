namespace Torverex.Devices.Contracts.Internal.Configuration.Enums
{
    /// <summary>
    /// Who brackets a batch of changes of the system model with BeginUpdate/EndUpdate.
    /// </summary>
    public enum UpdateCallerType
    {
        System,
        Internal,
        FileOperation,
        ShowFile,
        OpenShowEvent,
        NewFromModel,
        ResynchronizeFromModel,
        UpdateCallerLoad,
        UpdateCallerShow,
        SilentUpdate,
        DataView,
        Plugin,
        Undo,
        Dali,

        // The three copies of the DALI model observer name the same two calls differently (same
        // switch, same place): a new model and a model loaded again.
        ModelReset = NewFromModel,
        ModelChanged = NewFromModel,
        FromStream = ResynchronizeFromModel,
        ModelLoaded = ResynchronizeFromModel
    }
}
