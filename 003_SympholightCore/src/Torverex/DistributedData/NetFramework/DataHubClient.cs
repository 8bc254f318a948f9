using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Fundamentals;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.Scripting.Compatibility;

namespace Torverex.DistributedData.NetFramework
{
	/// <summary>
	/// The instance's access to the distributed data: the repositories of the instance repository
	/// pool, listed and restored as plain object lists (for the show file), and the MQTT messages
	/// exchanged through the hub. Here the hub is this instance: a published message reaches the
	/// subscriptions of this client, and retained messages reach later subscriptions.
	/// </summary>
	[SingletonService(typeof(DataHubClient))]
	public sealed class DataHubClient : IEditableModel
	{
		private readonly InstanceRepositoryPool _instanceRepositoryPool;
		private readonly object _mqttSync = new object();
		private readonly Dictionary<string, byte[]> _retainedMessages = new Dictionary<string, byte[]>();
		private HashSet<string> _subscriptions = new HashSet<string>();
		private bool _isDirty;
		private long _lastChange;

		public DataHubClient(InstanceRepositoryPool instanceRepositoryPool)
		{
			_instanceRepositoryPool = instanceRepositoryPool ?? throw new ArgumentNullException(nameof(instanceRepositoryPool));
		}

		public event EventHandler IsDirtyChanged;

		public event EventHandler<MqttMessageReceivedEventArgs> MqttMessageReceived;

		/// <summary>
		/// The repositories of this instance, keyed by name.
		/// </summary>
		public IReadOnlyDictionary<string, DistributedRepository> Repositories
		{
			get
			{
				var repositories = new Dictionary<string, DistributedRepository>();
				foreach (var repository in _instanceRepositoryPool.Repositories)
					repositories[repository.Name] = repository;

				return repositories;
			}
		}

		public bool IsDirty
		{
			get => _isDirty;
			set
			{
				if (value)
					LastChange = HighResolutionCounter.Microseconds;

				if (_isDirty == value)
					return;

				_isDirty = value;
				IsDirtyChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public long LastChange
		{
			get => _lastChange;
			set
			{
				_lastChange = value;
				EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
			}
		}

		public bool ModifiedDuringLoad { get; set; }

		public void Reset()
		{
			Clear();
			IsDirty = false;
		}

		/// <summary>
		/// The repositories hold the data of the running instances, not of the show; clearing the
		/// show leaves them as they are.
		/// </summary>
		public void Clear()
		{
		}

		/// <summary>
		/// Lists the objects of <paramref name="repository"/> as parallel arrays.
		/// </summary>
		public void EnumerateObjectListLocally(DistributedRepository repository, out string[] objectTypes, out string[] objectIdentifiers, out byte[][] objectListsProperties)
		{
			repository.EnumerateObjects(out objectTypes, out objectIdentifiers, out objectListsProperties);
		}

		/// <summary>
		/// Hands a list of objects to the repository <paramref name="repositoryName"/>: with
		/// <paramref name="replace"/> set, its objects are replaced by the list. Returns false when
		/// this instance has no such repository or its version differs.
		/// </summary>
		public bool DistributeObjectListSync(string repositoryName, int version, bool replace, string[] objectTypes, string[] objectIdentifiers, byte[][] objectListsProperties)
		{
			if (!Repositories.TryGetValue(repositoryName, out var repository) || repository.Version != version)
				return false;

			if (replace)
			{
				repository.ReplaceObjects(objectTypes, objectIdentifiers, objectListsProperties);
			}
			else
			{
				repository.EnumerateObjects(out var types, out var identifiers, out var properties);
				repository.ReplaceObjects(types.Concat(objectTypes).ToArray(), identifiers.Concat(objectIdentifiers).ToArray(), properties.Concat(objectListsProperties).ToArray());
			}

			return true;
		}

		/// <summary>
		/// Publishes <paramref name="payload"/> on <paramref name="topic"/>; a retained message is
		/// kept for later subscriptions, an empty retained payload removes it.
		/// </summary>
		public void PublishToMqttRetain(string topic, byte[] payload, bool retain)
		{
			bool subscribed;
			lock (_mqttSync)
			{
				if (retain)
				{
					if (payload == null || payload.Length == 0)
						_retainedMessages.Remove(topic);
					else
						_retainedMessages[topic] = payload;
				}

				subscribed = _subscriptions.Contains(topic);
			}

			if (subscribed)
				MqttMessageReceived?.Invoke(this, new MqttMessageReceivedEventArgs(topic, payload));
		}

		/// <summary>
		/// Sets the topics this client receives; retained messages of newly subscribed topics are
		/// delivered at once.
		/// </summary>
		public void PublishUpdateMqttSubscription(IEnumerable<string> topics)
		{
			var retained = new List<MqttMessageReceivedEventArgs>();
			lock (_mqttSync)
			{
				var newSubscriptions = new HashSet<string>(topics ?? Enumerable.Empty<string>());
				foreach (var topic in newSubscriptions)
				{
					if (!_subscriptions.Contains(topic) && _retainedMessages.TryGetValue(topic, out var payload))
						retained.Add(new MqttMessageReceivedEventArgs(topic, payload));
				}

				_subscriptions = newSubscriptions;
			}

			foreach (var message in retained)
				MqttMessageReceived?.Invoke(this, message);
		}
	}
}
