/*
 * Keeps a junction block's ports in step with its two properties. The mode property decides
 * whether the single input port is a data port or an event port. The count property decides how
 * many output ports follow it. The constructor and the property-change handler rebuild ports with
 * CreatePortList and then CreateOutPortList, in that order, because new data outputs copy the data
 * type of the input port. When any data port's type changes, the new type is pushed to every other
 * data port, and a flag guards that loop against re-entry.
 */
using System;
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class JunctionDesignTimeBlock : DesignTimeBlock
	{
		/// <summary>
		/// True only while OnPortDataTypeChanged is assigning the type to the other ports, so a
		/// nested call made during those assignments copies nothing.
		/// </summary>
		private bool _updatingDataType;

		public JunctionDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(workflowModel, JunctionBlockDescriptors.Type, x, y, tabView, blockId, scheduleMode, scheduleInstance, 80.0)
		{
			int num = (int)this.GetPropertyValue<long, long>(JunctionBlockDescriptors.OutCountPropertyDescriptor);
			this._updatingDataType = false;
			this.CreatePortList();
			this.CreateOutPortList(num);
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			if (property.Descriptor == JunctionBlockDescriptors.OutCountPropertyDescriptor)
			{
				int num = (int)this.GetPropertyValue<long, long>(JunctionBlockDescriptors.OutCountPropertyDescriptor);
				// Counts below two are replaced by two, e.g. 0 or -3 becomes 2. This call then
				// returns without building ports for the rejected value.
				if (num < 2)
				{
					this.SetPropertyValue<long, long>(JunctionBlockDescriptors.OutCountPropertyDescriptor, (long)2);
					return;
				}
				this.CreateOutPortList(num);
				return;
			}
			else if (property.Descriptor == JunctionBlockDescriptors.InOutModePropertyDescriptor)
			{
				// Shrinking to zero outputs removes every output port of the old kind. The input
				// port is then swapped, and the outputs are rebuilt at the current count in the
				// new kind.
				this.CreateOutPortList(0);
				this.CreatePortList();
				this.CreateOutPortList((int)this.GetPropertyValue<long, long>(JunctionBlockDescriptors.OutCountPropertyDescriptor));
			}
		}

		protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
		{
			base.OnPortDataTypeChanged(port);
			if (!this._updatingDataType)
			{
				this._updatingDataType = true;
				for (int i = 0; i < base.Ports.Count; i++)
				{
					IDesignTimeDataPort designTimeDataPort = base.Ports[i] as IDesignTimeDataPort;
					// Skips ports that are not data ports, the port that raised the change, and
					// ports that already hold the type.
					if (designTimeDataPort != null && designTimeDataPort != port && designTimeDataPort.CurrentDataType != port.CurrentDataType)
					{
						designTimeDataPort.CurrentDataType = port.CurrentDataType;
					}
				}
				this._updatingDataType = false;
			}
		}

		private void CreatePortList()
		{
			// Removes the input port of the other kind and installs the one that matches the
			// current mode.
			PortClass propertyValue = this.GetPropertyValue<PortClass, PortClass>(JunctionBlockDescriptors.InOutModePropertyDescriptor);
			if (propertyValue == PortClass.DataPort)
			{
				base.RemovePorts(new IDesignTimePort[]
				{
					base.GetPort(OPS.K(65305))
				});
				List<IDesignTimePort> list = base.CreateDesignTimePorts(new IPortDescriptor[]
				{
					new ObjectPortDescriptor(OPS.K(89447), OPS.K(61700), PortDirection.In, AllowedPortModes.Both, null, 1, 1)
				});
				base.SetPorts(list);
				return;
			}
			if (propertyValue == PortClass.EventPort)
			{
				base.RemovePorts(new IDesignTimePort[]
				{
					base.GetPort(OPS.K(89447))
				});
				List<IDesignTimePort> ports = base.CreateDesignTimePorts(new IPortDescriptor[]
				{
					new EventInPortDescriptor(OPS.K(65305), OPS.K(61700), null)
				});
				base.SetPorts(ports);
			}
		}

		private void CreateOutPortList(int outPortCount)
		{
			if (outPortCount < 0)
			{
				outPortCount = 0;
			}
			List<IDesignTimePort> list = new List<IDesignTimePort>();
			foreach (IDesignTimePort designTimePort in base.Ports)
			{
				if (designTimePort.Direction == PortDirection.Out)
				{
					list.Add(designTimePort);
				}
			}
			// With enough outputs already present, the first outPortCount outputs in port order
			// are kept and the rest are removed. For example, 5 outputs with a count of 3 removes
			// list indices 3 and 4. An equal count removes nothing.
			if (list.Count >= outPortCount)
			{
				list.RemoveRange(0, outPortCount);
				base.RemovePorts(list);
				return;
			}
			List<IPortDescriptor> list2 = new List<IPortDescriptor>();
			PortClass propertyValue = this.GetPropertyValue<PortClass, PortClass>(JunctionBlockDescriptors.InOutModePropertyDescriptor);
			if (propertyValue == PortClass.DataPort)
			{
				// Only the missing outputs are created, numbered from one past the existing count.
				// For example, 2 existing outputs and a count of 4 add outputs with suffixes 3 and
				// 4.
				for (int i = list.Count; i < outPortCount; i++)
				{
					list2.Add(new ObjectPortDescriptor(OPS.K(61847) + (i + 1).ToString(), OPS.K(61847) + (i + 1).ToString(), PortDirection.Out, AllowedPortModes.Both, null, 1, 1));
				}
			}
			else if (propertyValue == PortClass.EventPort)
			{
				for (int j = list.Count; j < outPortCount; j++)
				{
					list2.Add(new EventOutPortDescriptor(OPS.K(61847) + (j + 1).ToString(), OPS.K(61847) + (j + 1).ToString(), null));
				}
			}
			List<IDesignTimePort> list3 = base.CreateDesignTimePorts(list2);
			// New data outputs take the input port's current data type, so every data port of the
			// junction keeps one type.
			if (propertyValue == PortClass.DataPort)
			{
				IDesignTimeDataPort designTimeDataPort = (IDesignTimeDataPort)base.GetPort(OPS.K(89447));
				for (int k = 0; k < list3.Count; k++)
				{
					((IDesignTimeDataPort)list3[k]).CurrentDataType = designTimeDataPort.CurrentDataType;
				}
			}
			base.AddPorts(list3);
		}
	}
}
