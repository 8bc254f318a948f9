/*
 * Runtime block that turns received MQTT messages into output port values. The constructor
 * subscribes to the DataHubClient's MqttMessageReceived event, and OnDestroy detaches it. When the
 * MqttValuesSetup property changes, the block rebuilds a topic-to-identifier map and asks the
 * client to subscribe to the listed topics. Each incoming message is looked up by topic, and its
 * identifier, appended to the output-port prefix, names the data port whose ParseTextValue
 * receives the UTF-8 payload text. A failed parse is logged. A factory in the same file creates
 * the block for MqttReceiverBlock.Type.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Engine {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using A;
	using Torverex.Base;
	using Torverex.Base.Protection;
	using Torverex.DistributedData;
	using Torverex.DistributedData.NetFramework;
	using SympholightCore.Workflow.Blocks.Misc.Model;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;

	public sealed class MqttReceiverRuntimeBlock : RuntimeBlock {
		/// <summary>
		/// Both services are resolved from the IoC container when the block is created.
		/// </summary>
		private readonly DataHubClient _dataHubClient = IoC.Get<DataHubClient>();
		private readonly EY _features = IoC.Get<EY>();
		/// <summary>
		/// Rebuilt in full whenever the setup property changes, so it only holds topics from the
		/// latest item list.
		/// </summary>
		private readonly Dictionary<string, string> _topicsToIdentifierMap = new Dictionary<string, string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="MqttReceiverRuntimeBlock" /> class.
		/// </summary>
		public MqttReceiverRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(owner, notifyInitialized, MqttReceiverBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null) {
			// Because the handler is attached to a client that outlives the block, OnDestroy must
			// detach it. Otherwise the client keeps the block reachable and keeps delivering
			// messages.
			_dataHubClient.MqttMessageReceived += OnMqttMessageReceived;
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
			// Does nothing during scheduled runs, because values arrive through the message event
			// instead.
			waitingForBlocks = null;
			return true;
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property) {
			base.OnPropertyChanged(property);
			if (property.Descriptor == MqttReceiverBlock.MqttValuesSetup) {
				UpdateUsedTopics((MqttReceiveBlockItemListModel)property.Value);
			}
		}

		protected override void OnDestroy() {
			_dataHubClient.MqttMessageReceived -= OnMqttMessageReceived;
			base.OnDestroy();
		}

		private void OnMqttMessageReceived(object sender, MqttMessageReceivedEventArgs e) {
			// The feature flag is checked on every message, so messages are dropped whenever
			// _features.D lacks MqttSupport.
			if (e == null || !_features.D.HasFlag(SympholightDongleFeatures.MqttSupport)) {
				return;
			}

			// A topic that is not in the map yields an empty identifier, so the port lookup uses
			// the bare prefix.
			var portIdentifier = GetIdentifierFromTopic(e.Topic);
			var portPrefix = MqttReceiverBlock.OutputPortIdentifierPrefix + portIdentifier;

			// A message without payload, or with no matching data port, is dropped without
			// logging.
			if (e.Payload == null || !(GetPort(portPrefix) is RuntimeDataPort port)) {
				return;
			}

			var payloadText = Encoding.UTF8.GetString(e.Payload);
			var success = port?.ParseTextValue(payloadText);
			// Only a false result logs, and the message includes the raw payload text.
			if (!(success ?? true)) {
				_logbook.Error(OPS.K(106392) + payloadText + OPS.K(7788));
			}
		}

		private string GetIdentifierFromTopic(string topic) {
			if (!_topicsToIdentifierMap.TryGetValue(topic, out var identifier)) {
				return string.Empty;
			}
			return identifier;
		}

		private void UpdateUsedTopics(MqttReceiveBlockItemListModel model) {
			// Clearing first means topics removed from the setup stop mapping at once.
			_topicsToIdentifierMap.Clear();

			model.ForEach(UpdateTopicMap);
			// The subscription request gets every item's topic, including null ones, while the map
			// skips null topics.
			_dataHubClient.PublishUpdateMqttSubscription(model.Select(x => x.Topic));
		}

		private void UpdateTopicMap(MqttReceiveBlockItemModel model) {
			if(model.Topic != null)
				_topicsToIdentifierMap.Add(model.Topic, model.Identifier);
		}
	}

	/// <summary>
	/// Public factory that creates one MqttReceiverRuntimeBlock per block instance of
	/// MqttReceiverBlock.Type.
	/// </summary>
	public class MqttReceiverRuntimeBlockFactory : RuntimeBlockFactory {
		public MqttReceiverRuntimeBlockFactory() : base(MqttReceiverBlock.Type) {
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) {
			return new MqttReceiverRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
		}
	}
}
