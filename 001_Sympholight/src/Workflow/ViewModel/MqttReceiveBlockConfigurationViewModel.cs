/*
 * Edits the list of values an MQTT receiver block reads, as item view models that a configuration
 * view can bind to. The constructor loads the block's MqttValuesSetup property into item view
 * models, drops null entries and sorts the items by identifier. Items are added, renamed or
 * retyped only in MqttItemsVm. Nothing reaches the block until UpdateBlock rebuilds the model list
 * and records it as a property change on the undo/redo manager. Each item keeps this object as its
 * parent so it can check whether an identifier is free through GetMqttItemByIdentifier, and every
 * change to the collection recomputes CanAddItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ActiproSoftware.Windows.Extensions;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    public class MqttReceiveBlockConfigurationViewModel : AbstractModelBase, IDisposable
    {
        private readonly ISystemModel _systemModel;
        private readonly Commands.CommandManager _undoRedoManager;
        private readonly MqttReceiverDesignTimeBlock _block;
        private readonly Commands.CommandManager.FocusDelegate _focus;
        private bool _canAddItems;
        private readonly ObservableCollection<MqttReceiveBlockItemViewModel> _mqttItemsVm;
        public MqttReceiveBlockConfigurationViewModel(ISystemModel systemModel, Commands.CommandManager undoRedoManager, Commands.CommandManager.FocusDelegate focus, IDesignTimeBlock block)
        {
            _systemModel = systemModel;
            _undoRedoManager = undoRedoManager;
            _block = (MqttReceiverDesignTimeBlock)block;
            _focus = focus;

            _canAddItems = true;
            _mqttItemsVm = new ObservableCollection<MqttReceiveBlockItemViewModel>();
            // The handler is subscribed before the initial AddRange, so loading the existing items
            // also runs the count check behind CanAddItems.
            MqttItemsVm.CollectionChanged += MqttItemsVmOnCollectionChanged;

            var items = new List<MqttReceiveBlockItemViewModel>();
            var prop = _block.GetProperty(MqttReceiverBlock.MqttValuesSetup);
            if (prop?.Value != null)
            {
                for (var i = 0; i < prop.Value.Count; i++)
                {
                    var item = prop.Value[i];
                    if (item != null)
                    {
                        var vm = new MqttReceiveBlockItemViewModel(this, item.Identifier, item.ValueType, item.Topic);
                        items.Add(vm);
                    }
                }
            }
            // Sorting uses the invariant culture and ignores case, so "alpha" sorts before "Beta".
            // The order stored in the block is not kept, and UpdateBlock later writes back this
            // sorted order.
            items.Sort((a, b) => string.Compare(a.Identifier, b.Identifier, StringComparison.InvariantCultureIgnoreCase));
            MqttItemsVm.AddRange(items);
        }
        public void Dispose()
        {
        }

        public ObservableCollection<MqttReceiveBlockItemViewModel> MqttItemsVm => _mqttItemsVm;

        public bool CanAddItems
        {
            get => _canAddItems;
            set
            {
                if (_canAddItems == value)
                    return;
                _canAddItems = value;
                OnPropertyChanged("CanAddItems");
            }
        }

        /// <summary>
        /// Builds a new model list in the current view order, skipping null entries. It passes the
        /// list to the undo/redo manager as a ChangeBlockPropertyCommand keyed by the block's owner
        /// and id. An empty collection still produces a command, carrying an empty list.
        /// </summary>
        public void UpdateBlock()
        {
            var items = new MqttReceiveBlockItemListModel();
            for (var i = 0; i < MqttItemsVm.Count; i++)
            {
                var item = MqttItemsVm[i];
                if (item != null)
                    items.Add(new MqttReceiveBlockItemModel(item.Identifier, item.ValueType, item.Topic));
            }
            _undoRedoManager.RecordCommand(new ChangeBlockPropertyCommand(_block.Owner, _block.Id, MqttReceiverBlock.MqttValuesSetup.Identifier, items, _focus));
        }

        public void AddDefaultItem(string identifier = "Value", MqttValueType mqttValueType = MqttValueType.String, string topic = "")
        {
            MqttItemsVm.Add(new MqttReceiveBlockItemViewModel(this, GetNewDefaultIdentifier(identifier), mqttValueType, topic));
        }
        /// <summary>
        /// Appends _1, _2 and so on to the prefix and returns the first name no item uses. With
        /// Value_1 and Value_2 present, the prefix Value yields Value_3. The match is
        /// case-sensitive, so an existing value_1 does not block Value_1.
        /// </summary>
        public string GetNewDefaultIdentifier(string prefix)
        {
            var suffix = (uint) 1;
            while (true)
            {
                var identifier = prefix + @"_" + suffix.ToString();
                if (GetMqttItemByIdentifier(identifier) == null)
                    return identifier;
                suffix += 1;
            }
        }

        /// <summary>
        /// Searches the items in order with an ordinal, case-sensitive comparison and returns the
        /// first match, or null when no item has that identifier.
        /// </summary>
        public MqttReceiveBlockItemViewModel GetMqttItemByIdentifier(string identifier)
        {
            foreach (var itemVm in MqttItemsVm)
            {
                if (itemVm.Identifier == identifier)
                    return itemVm;
            }
            return null;
        }

        private void MqttItemsVmOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Additions are allowed while fewer than 255 items exist. With 254 items this stays
            // true, adding the 255th turns it false, and removing one turns it back on. The setter
            // raises a change only when the value flips.
            CanAddItems = MqttItemsVm.Count < 255;
        }
    }
}
