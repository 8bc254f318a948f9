/*
 * Manages the ports of a multi-input block as its settings change: one output port plus PortCount
 * inputs, all either data ports or event ports. The constructor and the property handler both
 * create the output first and the inputs second, because new data inputs copy the data type of the
 * output. Changing the port class tears down every input, swaps the output and rebuilds the
 * inputs. A data type change on any data port is copied to all the others, with a flag preventing
 * nested re-propagation.
 */
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class MultiInputDesignTimeBlock: DesignTimeBlock
	{
		/// <summary>
		/// True only while OnPortDataTypeChanged is copying a type to the other ports.
		/// </summary>
		private bool _isSyncingDataTypes;

		public MultiInputDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double x, double y, System.Guid moduleId, System.Guid uniqueId, WorkflowScheduleModes scheduleMode, System.Guid instanceID)
			: base(workflowModel, MultiInputBlock.Type, x, y, moduleId, uniqueId, scheduleMode, instanceID, 80d)
		{
			// PortCount defaults to 2, so a new block starts with two inputs.
			var initialCount = (int)GetPropertyValue(MultiInputBlock.PortCount);
			_isSyncingDataTypes = false;
			UpdateOutputPort();
			UpdateInputPorts(initialCount);
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			if (property.Descriptor == MultiInputBlock.PortCount)
			{
				var count = (int)GetPropertyValue(MultiInputBlock.PortCount);

				// Counts below 2 are written back as 2 instead of rebuilding the ports. For
				// example, entering 1 stores 2, and the ports are not rebuilt in this call.
				if (count < 2)
				{
					SetPropertyValue(MultiInputBlock.PortCount, 2L);
				}
				else
				{
					UpdateInputPorts(count);
				}
			}
			else if (property.Descriptor == MultiInputBlock.PortClassProperty)
			{
				// Reduces the inputs to zero first, so no input of the old class remains when the
				// output is swapped. Then all inputs are created again in the new class.
				UpdateInputPorts(0);
				UpdateOutputPort();
				UpdateInputPorts((int)GetPropertyValue(MultiInputBlock.PortCount));
			}
		}

		protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
		{
			base.OnPortDataTypeChanged(port);

			// If setting CurrentDataType below raises this callback again, the flag makes those
			// nested calls return without looping over the ports.
			if (!_isSyncingDataTypes)
			{
				_isSyncingDataTypes = true;
				for (var i = 0; i < Ports.Count; i++)
				{
					if (Ports[i] is IDesignTimeDataPort p)
					{
						// Skips the port that changed and any port already matching, so only
						// differing ports are assigned.
						if (p != port && p.CurrentDataType != port.CurrentDataType)
						{
							p.CurrentDataType = port.CurrentDataType;
						}
					}
				}
				_isSyncingDataTypes = false;
			}
		}

		/// <summary>
		/// Each branch removes the output of the other class and adds its own. The event output's
		/// identifier matches the string the DataPort branch looks up for removal, and
		/// SympholightCore.Strings.Object is both the data output's first argument and the
		/// EventPort branch's lookup key.
		/// </summary>
		private void UpdateOutputPort()
		{
			var propertyValue = GetPropertyValue(MultiInputBlock.PortClassProperty);
			if (propertyValue == PortClass.DataPort)
			{
				RemovePorts(new[] { GetPort("9ab306f4c7240fb3aa29d044b4a855ac") });
				var ports = CreateDesignTimePorts(new IPortDescriptor[] { new ObjectPortDescriptor(SympholightCore.Strings.Object, "695fcb00c4b94b9e834e42c326e06457", PortDirection.Out, AllowedPortModes.Both, null, 1, 1) });
				SetPorts(ports);
			}
			else if (propertyValue == PortClass.EventPort)
			{
				RemovePorts(new[] { GetPort(SympholightCore.Strings.Object) });
				var ports = CreateDesignTimePorts(new IPortDescriptor[] { new EventOutPortDescriptor("9ab306f4c7240fb3aa29d044b4a855ac", "695fcb00c4b94b9e834e42c326e06457", null) });

				SetPorts(ports);
			}
		}

		/// <summary>
		/// Grows or shrinks the input list to count ports, keeping the ones that already exist.
		/// Negative counts are treated as zero.
		/// </summary>
		private void UpdateInputPorts(int count)
		{
			if (count < 0)
			{
				count = 0;
			}

			var inputPorts = new System.Collections.Generic.List<IDesignTimePort>();
			foreach (var p in Ports)
			{
				if (p.Direction == PortDirection.In)
				{
					inputPorts.Add(p);
				}
			}

			// Keeps the first count inputs in Ports order and removes the rest. For example, 5
			// inputs with count 3 removes the fourth and fifth inputs, and count 0 removes them
			// all.
			if (inputPorts.Count >= count)
			{
				inputPorts.RemoveRange(0, count);
				RemovePorts(inputPorts);
			}
			else
			{
				var newPortDescriptors = new System.Collections.Generic.List<IPortDescriptor>();

				var propertyValue = GetPropertyValue(MultiInputBlock.PortClassProperty);

				if (propertyValue == PortClass.DataPort)
				{
					// Only the missing indices are created. With 2 inputs and count 4, indices 2
					// and 3 are added, each named by GenerateInputChar.InputName for its index.
					for (var i = inputPorts.Count; i < count; i++)
					{
						newPortDescriptors.Add(new ObjectPortDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), PortDirection.In, AllowedPortModes.Both, null, 1, 1));
					}
				}
				else if (propertyValue == PortClass.EventPort)
				{
					for (var i = inputPorts.Count; i < count; i++)
					{
						newPortDescriptors.Add(new EventInPortDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), null));
					}
				}

				var ports = CreateDesignTimePorts(newPortDescriptors);

				if (propertyValue == PortClass.DataPort)
				{
					// New data inputs take the current data type of the output port. This is why
					// the output must already exist before inputs are added.
					var v = (IDesignTimeDataPort)GetPort(SympholightCore.Strings.Object);
					for (var i = 0; i < ports.Count; i++)
					{
						((IDesignTimeDataPort)ports[i]).CurrentDataType = v.CurrentDataType;
					}
				}

				AddPorts(ports);
			}
		}
	}
}
