using System.ComponentModel;
using Torverex.Base.Data;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Sympholight.Commands;
using Sympholight.Commands.Devices;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// The show's DMX settings shown when the busses' DMX root is selected in the show tree: the
    /// universe length new DMX and Epix universes get. A change is saved in the show settings and
    /// recorded as an undoable command.
    /// </summary>
    internal sealed class DmxSettingsVM : INotifyPropertyChanged
    {
        private readonly ICommandManager commandManager;
        private readonly ISettingsContainer settingsContainer;

        public DmxSettingsVM(ICommandManager commandManager, ISettingsContainer settingsContainer)
        {
            this.commandManager = commandManager;
            this.settingsContainer = settingsContainer;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int DefaultUniverseLength
        {
            get => GetLength(A.MF.IQ(102632), DmxBus.DmxMaxCapacity);
            set => SetLength(false, value);
        }

        public int DefaultEpixUniverseLength
        {
            get => GetLength(A.MF.IQ(102690), DmxBus.EpixMaxCapacity);
            set => SetLength(true, value);
        }

        private int GetLength(string settingName, int fallback)
        {
            settingsContainer.TryGetValue(settingName, out int length, fallback);
            return length;
        }

        private void SetLength(bool isEpix, int length)
        {
            // The command reads the old length when it is built and counts as executed, so the
            // new value is saved right after it is recorded.
            var command = new ChangeDefaultUniverseLengthCommand(isEpix, length, settingsContainer);
            commandManager.RecordCommand(command);
            command.Execute();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(isEpix ? nameof(DefaultEpixUniverseLength) : nameof(DefaultUniverseLength)));
        }
    }
}
