using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;

namespace Torverex.Devices.Rdm.Model.RunTimeModel
{
	/// <summary>
	/// The RDM run-time model: topology elements by id, each added under its parent; removing an
	/// element removes its children.
	/// </summary>
	public sealed class RdmRunTimeModel : IRdmRunTimeModel
	{
		private readonly Dictionary<RdmModelElementId, RdmTopologyElement> elements = new Dictionary<RdmModelElementId, RdmTopologyElement>();

		public RdmRunTimeModel()
		{
			ReadOnlyTopologyElementDictionary = new ReadOnlyDictionary<RdmModelElementId, RdmTopologyElement>(elements);
		}

		public event EventHandler<RdmModelTopologyElementChangedEventArgs> TopologyElementChanged;

		public event EventHandler<RdmModelAttributeChangedEventArgs> RdmAttributeChanged;

		public event EventHandler<RdmModelElementChangedEventArgs> RdmElementChanged;

		public ReadOnlyDictionary<RdmModelElementId, RdmTopologyElement> ReadOnlyTopologyElementDictionary { get; }

		/// <summary>
		/// The show's devices, which tell whether a found device is patched.
		/// </summary>
		public Torverex.Devices.Contracts.Internal.Configuration.ISystemModel SystemModel { get; set; }

		public RdmTopologyElement GetTopologyElement(RdmModelElementId id)
		{
			lock (elements)
			{
				return id != null && elements.TryGetValue(id, out var element) ? element : null;
			}
		}

		public IEnumerable<RdmTopologyElement> FindTopologyElements(RdmIdentifier identifier)
		{
			lock (elements)
			{
				return elements.Where(pair => pair.Key.ToFixtureIdentifier() == identifier).Select(pair => pair.Value).ToArray();
			}
		}

		/// <summary>
		/// Returns the element of that id, adding it (and the missing elements above it) first.
		/// </summary>
		public RdmTopologyElement GetOrAddTopologyElement(RdmModelElementId id)
		{
			var parentId = id.GetParentId();
			var parent = parentId == null ? null : GetOrAddTopologyElement(parentId);
			RdmTopologyElement element;
			lock (elements)
			{
				if (elements.TryGetValue(id, out element))
					return element;

				element = new RdmTopologyElement(id) { RunTimeModel = this };
				elements[id] = element;
			}

			parent?.AddChild(element);
			TopologyElementChanged?.Invoke(this, new RdmModelTopologyElementChangedEventArgs(RdmModelEventType.Added, element));
			return element;
		}

		public void RemoveTopologyElement(RdmModelElementId id)
		{
			var element = GetTopologyElement(id);
			if (element == null)
				return;

			foreach (var child in element.ReadOnlyChildrenCollection.Values.ToArray())
				RemoveTopologyElement(child.Id);

			lock (elements)
			{
				elements.Remove(id);
			}

			element.Parent?.RemoveChild(element);
			TopologyElementChanged?.Invoke(this, new RdmModelTopologyElementChangedEventArgs(RdmModelEventType.Removed, element));
		}

		/// <summary>
		/// Marks a device as answering or not; reported as a change of the element.
		/// </summary>
		public void SetConnected(RdmTopologyElement element, bool isConnected)
		{
			if (element.IsConnected == isConnected)
				return;

			element.IsConnected = isConnected;
			TopologyElementChanged?.Invoke(this, new RdmModelTopologyElementChangedEventArgs(RdmModelEventType.Changed, element));
		}

		/// <summary>
		/// Stores a value read from a device under its parameter's element.
		/// </summary>
		public RdmAttribute<T> SetAttributeValue<T>(RdmTopologyElement element, string identifier, T value)
		{
			var isNewElement = element.GetElement(identifier) == null;
			var rdmElement = element.GetOrAddElement(identifier);
			var attribute = rdmElement.GetAttribute(identifier) as RdmAttribute<T>;
			var eventType = RdmModelEventType.Changed;
			if (attribute == null)
			{
				attribute = new RdmAttribute<T>(identifier, value);
				rdmElement.SetAttribute(attribute);
				eventType = RdmModelEventType.Added;
			}
			else if (Equals(attribute.Value, value))
			{
				return attribute;
			}
			else
			{
				attribute.Value = value;
			}

			RdmAttributeChanged?.Invoke(this, new RdmModelAttributeChangedEventArgs(eventType, element.Id, attribute));
			RdmElementChanged?.Invoke(this, new RdmModelElementChangedEventArgs(isNewElement ? RdmModelEventType.Added : RdmModelEventType.Changed, rdmElement));
			return attribute;
		}

		/// <summary>
		/// Tells the listeners that an attribute not read from the device (a command's last sent
		/// value) changed.
		/// </summary>
		internal void NotifyAttributeChanged(RdmAttributeBase attribute, RdmModelEventType eventType = RdmModelEventType.Changed)
		{
			RdmAttributeChanged?.Invoke(this, new RdmModelAttributeChangedEventArgs(eventType, attribute.Parent.Parent.Id, attribute));
		}

		/// <summary>
		/// Tells the listeners that an element filled outside <see cref="SetAttributeValue{T}"/>
		/// (the status messages) was added or changed.
		/// </summary>
		internal void NotifyElementChanged(RdmElement element, RdmModelEventType eventType)
		{
			RdmElementChanged?.Invoke(this, new RdmModelElementChangedEventArgs(eventType, element));
		}

		public void Clear()
		{
			RdmTopologyElement[] controllers;
			lock (elements)
			{
				controllers = elements.Values.Where(e => e.Parent == null).ToArray();
			}

			foreach (var controller in controllers)
				RemoveTopologyElement(controller.Id);
		}
	}
}
