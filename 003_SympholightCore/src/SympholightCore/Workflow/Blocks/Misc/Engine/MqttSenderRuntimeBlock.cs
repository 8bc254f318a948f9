/*
 * Runtime block that publishes the values of its input data ports to MQTT topics through
 * DataHubClient. The MqttValuesSetup property sets, per port identifier with the input prefix
 * stripped, a topic and a retain flag. These are kept as MqttSendModel entries in _usedTopics
 * under _lock. Each run started by a prefixed data port publishes that port's value and marks its
 * entry as having sent a message. When the setup changes, a port is removed or the block is
 * destroyed, topics that were used get an empty retained payload, which under MQTT deletes the
 * broker's retained message.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Engine {
	using A;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Text.Json;
	using Torverex.Base; 
	using Torverex.Base.Protection;
	using Torverex.Base.Collections;
	using Torverex.Base.Utils;
	using Torverex.DistributedData.NetFramework; 
	using SympholightCore.Workflow.Blocks.Misc.Model;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	using System.Globalization;

	public class MqttSenderRuntimeBlock : RuntimeBlock {
		private readonly DataHubClient _dataHubClient = IoC.Get<DataHubClient>();
		/// <summary>
		/// Keyed by port identifier without the input prefix, the same form RunInternal and
		/// OnPortRemoved derive with Substring.
		/// </summary>
		private readonly Dictionary<string, MqttSendModel> _usedTopics = new Dictionary<string, MqttSendModel>();
		/// <summary>
		/// Guards _usedTopics between setup updates and the run, port-removal and destroy paths.
		/// </summary>
		private readonly object _lock = new object();
		private readonly int _inputPortIdentifierPrefixLength = MqttSenderBlock.InputPortIdentifierPrefix.Length;
		private readonly EY _features = IoC.Get<EY>();

		/// <summary>
		/// Initializes a new instance of the <see cref="MqttSenderRuntimeBlock" /> class.
		/// </summary>
		public MqttSenderRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(owner, notifyInitialized, MqttSenderBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null) {
		}

		/// <summary>
		/// Executes the block.
		/// </summary>
		/// <param name="initiator">The initiator.</param>
		/// <param name="initiatorDescriptor">The initiator descriptor.</param>
		/// <param name="remoteInitiator">The remote initiator.</param>
		/// <param name="waitingForBlocks">The waiting for blocks.</param>
		/// <param name="blockRequestedReschedule">If set to true the block requested reschedule.</param>
		/// <returns>
		///   <c>true</c> if the block ran successful and did not request a reschedule.
		/// </returns>
		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
			waitingForBlocks = null;

			// IndexOf returning 0 means the identifier starts with the prefix, in ordinal
			// comparison.
			if (initiator is RuntimeDataPort port && port.PortDescriptor.Identifier.IndexOf(MqttSenderBlock.InputPortIdentifierPrefix, StringComparison.Ordinal) == 0) {
				// Throws only for prefixed data port runs, when the flag is missing from
				// _features.D. Other initiators succeed without sending.
				if (!_features.D.HasFlag(SympholightDongleFeatures.MqttSupport)) {
					throw new Exception(OPS.K(106439) + MqttSenderBlock.Type.DisplayName + OPS.K(106476));
				}

				var portIdentifier = port.PortDescriptor.Identifier.Substring(_inputPortIdentifierPrefixLength);
				if (TryGetUsedTopic(portIdentifier, out var mqttModel)) {
					// The item's IsRetain setting, stored as IsNotCleared, decides whether the
					// broker retains this message.
					PublishToMqttRetain(mqttModel.Topic, mqttModel.IsNotCleared, port);
					// Set even for non-retained sends, so later cleanup also clears topics that
					// only ever received plain messages.
					mqttModel.HasMessageReceived = true;
				}
			}

			return true;
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property) {
			base.OnPropertyChanged(property);
			if (property.Descriptor == MqttSenderBlock.MqttValuesSetup) {
				UpdateUsedTopics((MqttSendBlockItemListModel)property.Value);
			}
		}

		protected override void OnPortRemoved(RuntimePort port) {
			if (port is RuntimeDataPort dataPort) {
				var portIdentifier = dataPort.PortDescriptor.Identifier.Substring(_inputPortIdentifierPrefixLength);
				if (TryGetUsedTopic(portIdentifier, out var mqttModel) && mqttModel.HasMessageReceived) {
					// Publishes an empty retained payload whatever the retain setting, but only if
					// this topic has sent something.
					PublishToMqttRetain(mqttModel.Topic, true, null);
				}
			}

			base.OnPortRemoved(port);
		}

		/// <summary>
		/// Cleanups the MQTT retains.
		/// </summary>
		protected override void OnDestroy() {
			// Iterating under the lock keeps UpdateUsedTopics from swapping the entries mid-loop.
			lock (_lock) {
				foreach (var keyValuePair in _usedTopics) {
					if (keyValuePair.Value.HasMessageReceived) {
						PublishToMqttRetain(keyValuePair.Value.Topic, true, null);
					}
				}
			}

			base.OnDestroy();
		}

		private void PublishToMqttRetain(string topic, bool retain, RuntimeDataPort port) {
			if (port?.CurrentValue != null) {
				var currentValue = port.CurrentValue;
				var currentValueType = port.CurrentValue.GetType();
				// Value types and strings are sent as text, and IFormattable values use the
				// invariant culture. For example, 1.5 becomes "1.5" even where the current culture
				// would write "1,5". A bool, which is not IFormattable, becomes "True". Other
				// objects are serialized to JSON.
				var isSimpleValueType = currentValueType.IsValueType || typeof(string) == currentValueType;
				var hasCustomToString = typeof(IFormattable).IsAssignableFrom(currentValueType);

				var payload = isSimpleValueType
					? Encoding.UTF8.GetBytes(
						hasCustomToString
							? ((IFormattable)currentValue).ToString(null, CultureInfo.InvariantCulture)
							: currentValue.ToString())
					: Encoding.UTF8.GetBytes(JsonSerializer.Serialize<object>(currentValue, null));

				// An empty string gives zero bytes and sends nothing, so it does not clear a
				// retained message.
				if (payload.Length != 0) {
					_dataHubClient.PublishToMqttRetain(topic, payload, retain);
				}
			}
			else if (retain) {
				_dataHubClient.PublishToMqttRetain(topic, Array.Empty<byte>(), true);
			}
		}

		private bool TryGetUsedTopic(string portIdentifier, out MqttSendModel model) {
			lock (_lock) {
				if (_usedTopics.TryGetValue(portIdentifier, out model)) {
					// Blank topics count as unused, so ports mapped to them publish nothing.
					return !string.IsNullOrWhiteSpace(model.Topic);
				}
			}

			return false;
		}

		private void UpdateUsedTopics(MqttSendBlockItemListModel model) {
			var newDictionary = new Dictionary<string, MqttSendModel>();


			// Built outside the lock. For duplicate identifiers, the indexer keeps the last item.
			foreach (var mqttSendBlockItemModel in model) {
				newDictionary[mqttSendBlockItemModel.Identifier] = new MqttSendModel(mqttSendBlockItemModel.Topic, mqttSendBlockItemModel.IsRetain, false);
			}

			var topicsToClearRetain = new HashSet<string>();
			lock (_lock) {
				//check if topics are removed or their retain flags changed
				foreach (var usedTopic in _usedTopics) {
					if (newDictionary.TryGetValue(usedTopic.Key, out var updatedTopic)) {
						// A topic that was sent to is cleared when retain is switched off or the
						// topic changes. For example, a retained "a/b" renamed to "a/c" clears
						// "a/b", and the new entry starts as not yet sent.
						if (usedTopic.Value.HasMessageReceived && ((usedTopic.Value.IsNotCleared && !updatedTopic.IsNotCleared) || usedTopic.Value.Topic != updatedTopic.Topic)) {
							topicsToClearRetain.Add(usedTopic.Value.Topic);
						}
						else {
							updatedTopic.HasMessageReceived = usedTopic.Value.HasMessageReceived;
						}
					}
					else if (usedTopic.Value.IsNotCleared && usedTopic.Value.HasMessageReceived) {
						topicsToClearRetain.Add(usedTopic.Value.Topic);
					}
				}
				
				// After the swap, kept entries carry their HasMessageReceived flag over; cleared or new
				// entries restart as false.
				_usedTopics.Clear();
				_usedTopics.AddRange(newDictionary);
			}

			// The clearing publishes run after the lock is released, so they do not hold up other
			// users of _usedTopics.
			foreach (var topicToClear in topicsToClearRetain) {
				PublishToMqttRetain(topicToClear, true, null);
			}
		}
	}

	/// <summary>
	/// Mutable, so RunInternal and UpdateUsedTopics can update HasMessageReceived in place on the
	/// stored entry. IsNotCleared holds the item's retain setting.
	/// </summary>
	class MqttSendModel {
		public string Topic;
		public bool IsNotCleared;
		public bool HasMessageReceived;

		public MqttSendModel(string topic, bool isNotCleared, bool hasMessageReceived) {
			Topic = topic;
			IsNotCleared = isNotCleared;
			HasMessageReceived = hasMessageReceived;
		}
	}
}
