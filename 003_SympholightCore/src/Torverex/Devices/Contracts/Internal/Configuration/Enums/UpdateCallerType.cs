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
        FromStream,
        OpenShowEvent,
        ModelLoaded,
        ModelChanged,
        ModelReset,
        NewFromModel,
        ResynchronizeFromModel,
        UpdateCallerLoad,
        UpdateCallerShow,
        SilentUpdate,
        DataView,
        Plugin,
        Undo,
        Dali
    }
}
