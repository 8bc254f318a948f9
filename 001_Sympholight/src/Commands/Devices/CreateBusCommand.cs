/*
 * Creates a new bus of a given type under a fixed id and can undo by deleting that bus. Its name
 * is a type-based prefix followed by the count of buses of that type that already exist, and it is
 * passed through the type's unique name component when there is one.
 */
using System;
using System.Linq;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Configuration;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Provides a command for creating a bus.
    /// </summary>
    public class CreateBusCommand : AbstractCommand
    {
        public CreateBusCommand(ISystemModel systemModel, Torverex.Devices.Configuration.BusType type, CommandManager.FocusDelegate focus,
                                Guid busId)
            : base(focus)
        {
            this._type = type;
            this._sysem = systemModel;
            // The id is fixed at construction, so every redo recreates the bus under the same id
            // and undo can find it. Guid.Empty is replaced by a new Guid.
            this._busID = busId.Equals(Guid.Empty) ? Guid.NewGuid() : busId;
        }

        /// <summary>
        /// Performs the create bus command.
        /// </summary>
        protected override void ExecuteCore()
        {
            string name;
            if (this._type == DmxBus.Type)
            {
                name = "Universe ";
            }
            else if (this._type == DaliLineBus.Type)
            {
                name = "Dali Line ";
            }
            else
            {
                name = this._type.Name + " ";
            }
            // The number counts existing buses of the same type. For example, with two DMX buses
            // present the name is "Universe 2", before any adjustment by the unique name
            // component.
            String DeviceName = name + this._sysem.Busses.Count(IsType).ToString();
            IUniqueNameComponent component = this._sysem.FindUniqueNameComponent(this._type);
            if(component != null)
            {
                // SuggestName may return a different name, for example if the counted name is
                // already taken.
                DeviceName = component.SuggestName(DeviceName, true);
            }
            this._sysem.Create(this._type, this._busID, 1, DeviceName);
        }

        /// <summary>
        /// Performs an undo command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Looks the bus up by the fixed id at undo time, so it deletes the instance the model
            // currently holds.
            IBus bus = this._sysem.GetBus(this._busID);
            this._sysem.Delete(bus);
        }

        private bool IsType(IBus bus)
        {
            return bus.Type == this._type;
        }


        /// <summary>
        /// The type.
        /// </summary>
        private readonly Torverex.Devices.Configuration.BusType _type;
        
        /// <summary>
        /// The id of the bus.
        /// </summary>
        private readonly Guid _busID;

        private readonly ISystemModel _sysem;
    }
}
