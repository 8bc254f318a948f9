using Torverex.Devices.Contracts.Internal.Configuration;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// Show tree node of a DALI line bus; its name is the bus's name.
    /// </summary>
    public sealed class DaliLineBusShowElement : ShowElement
    {
        public DaliLineBusShowElement(IBus bus)
        {
            DaliLineBus = bus;
        }

        public IBus DaliLineBus { get; }

        public override string Name
        {
            get => DaliLineBus.Name;
            set => DaliLineBus.Name = value;
        }

        public override bool IsEditable => false;
    }
}
