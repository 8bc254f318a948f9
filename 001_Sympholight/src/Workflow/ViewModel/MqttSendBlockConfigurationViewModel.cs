/*
 * Edits the list of values an MQTT sender block publishes, as item view models bound by a
 * configuration view. Each entry carries an identifier, a value type, a topic and a retain flag.
 * The constructor reads the block's MqttValuesSetup property, skips null entries and sorts the
 * items by identifier before filling MqttItemsVm. Edits stay in the view models until UpdateBlock
 * converts them back into a model list and records the change on the undo/redo manager. Items call
 * back into this object to test whether a name is unique, and every change to the collection
 * recomputes CanAddItems.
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
    public class MqttSendBlockConfigurationViewModel : AbstractModelBase, IDisposable
    {
        private readonly ISystemModel _systemModel;
        private readonly Commands.CommandManager _undoRedoManager;
        private readonly MqttSenderDesignTimeBlock _block;
        private readonly Commands.CommandManager.FocusDelegate _focus;
        private bool _canAddItems;
        private readonly ObservableCollection<MqttSendBlockItemViewModel> _mqttItemsVm;
        public MqttSendBlockConfigurationViewModel(ISystemModel systemModel, Commands.CommandManager undoRedoManager, Commands.CommandManager.FocusDelegate focus, IDesignTimeBlock block)
        {
            _systemModel = systemModel;
            _undoRedoManager = undoRedoManager;
            _block = (MqttSenderDesignTimeBlock)block;
            _focus = focus;

            _canAddItems = true;
            _mqttItemsVm = new ObservableCollection<MqttSendBlockItemViewModel>();
            // The handler is subscribed before AddRange runs, so the loaded items already count
            // toward the CanAddItems limit.
            MqttItemsVm.CollectionChanged += MqttItemsVmOnCollectionChanged;

            var items = new List<MqttSendBlockItemViewModel>();
            var prop = _block.GetProperty(MqttSenderBlock.MqttValuesSetup);
            if (prop?.Value != null)
            {
                for (var i = 0; i < prop.Value.Count; i++)
                {
                    var item = prop.Value[i];
                    if (item != null)
                    {
                        var vm = new MqttSendBlockItemViewModel(this, item.Identifier, item.ValueType, item.Topic, item.IsRetain);
                        items.Add(vm);
                    }
                }
            }
            // This is a case-insensitive, invariant-culture ordering, so "beta" sorts after
            // "Alpha". The block's stored order is replaced by this order the next time
            // UpdateBlock runs.
            items.Sort((a, b) => string.Compare(a.Identifier, b.Identifier, StringComparison.InvariantCultureIgnoreCase));
            MqttItemsVm.AddRange(items);
        }
        public void Dispose()
        {
        }

        public ObservableCollection<MqttSendBlockItemViewModel> MqttItemsVm => _mqttItemsVm;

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
        /// Copies every non-null item, including its retain flag, into a new list in the current
        /// view order. The list is recorded as one ChangeBlockPropertyCommand against the block's
        /// owner and id. An empty collection records an empty list.
        /// </summary>
        public void UpdateBlock()
        {
            var items = new MqttSendBlockItemListModel();
            for (var i = 0; i < MqttItemsVm.Count; i++)
            {
                var item = MqttItemsVm[i];
                if (item != null)
                    items.Add(new MqttSendBlockItemModel(item.Identifier, item.ValueType, item.Topic, item.IsRetain));
            }
            _undoRedoManager.RecordCommand(new ChangeBlockPropertyCommand(_block.Owner, _block.Id, MqttSenderBlock.MqttValuesSetup.Identifier, items, _focus));
        }

        public void AddDefaultItem(string identifier = "Value", MqttValueType mqttValueType = MqttValueType.String, string topic = "", bool isRetain = false)
        {
            MqttItemsVm.Add(new MqttSendBlockItemViewModel(this, GetNewDefaultIdentifier(identifier), mqttValueType, topic, isRetain));
        }
        /// <summary>
        /// Tries prefix_1, prefix_2 and so on until a name is unused. For example, with Value_1
        /// taken, the prefix Value yields Value_2. The check is case-sensitive, so an existing
        /// value_2 does not block Value_2.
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
        /// Walks the items in order and returns the first one whose identifier matches exactly
        /// (ordinal, case-sensitive), or null when none does.
        /// </summary>
        public MqttSendBlockItemViewModel GetMqttItemByIdentifier(string identifier)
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
            // Adding stays enabled below 255 items. Reaching 255 disables it, and deleting back to
            // 254 re-enables it. The setter notifies only when the value actually changes.
            CanAddItems = MqttItemsVm.Count < 255;
        }
    }
}
