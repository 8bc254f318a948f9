namespace Torverex.Contracts.Devices
{
    /// <summary>
    /// The controllers known to this instance: those of the project and those found online.
    /// </summary>
    public interface IControllerInfos
    {
        IControllerInfo[] GetControllerInfos();
    }
}
