/*
 * Base for design-time variable blocks that take a main value port plus a variable number of
 * interchangeable inputs. The input count property drives UpdateInputs, which adds or removes
 * inputs at the end of the list. UpdateInputs also keeps OnInPortValueChanged subscribed to the
 * ValueChanged event of the main value port and of each input it creates as a port. The handler is
 * detached when an input stops being a port and when the block is destroyed. GetValuesAsDouble
 * collects the current numbers from the main port and then from the inputs in order.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Workflow;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.UI;
using Math = System.Math;

namespace Torverex.App.SympholightCore.Workflow.Block.Variables
{
	/// <summary>
	/// base class for variables that can handles multiple inputs
	/// </summary>
	abstract class InterchangeableVariableFactory : DesignTimeVariableBlock
	{
		/// <summary>
		/// Local list passed to SetInterchangeableInputs; removals always take the last entry.
		/// </summary>
		readonly List<IDesignTimeInterchangeableInput> mInputValues = new List<IDesignTimeInterchangeableInput>();
		/// <summary>
		/// Makes sure the main value port is subscribed only once across all UpdateInputs calls.
		/// </summary>
		bool mValueConnected = false;
		
		#region Inherited API
		/// <summary>
		/// called when the in value changes
		/// </summary>
		protected abstract void OnInPortValueChanged(object sender, ValueChangedEventArgs<object> e);
		#endregion

		#region Constructors
		/// <summary>
		/// constructor
		/// </summary>
		protected InterchangeableVariableFactory(IDesignTimeWorkflowModel owner, IBlockType type, double width, double height,
												 Guid id, Guid designTimeBlockId, WorkflowScheduleModes scheduleMode, Guid groupId) :
			base(owner, type, width, height, id, designTimeBlockId, scheduleMode, groupId, null)
		{
			// A count of 2 stands for the main value port plus one interchangeable input.
			UpdateInputs(2, type);
		}
		#endregion

		#region methods

		void UpdateInputs(int count, IBlockType type)
		{
			// The count includes the main value port. Example: count 4 with one existing input
			// gives 4 - 1 - 1 = 2 additions, indexed 3 and 4. Count 1 with two existing inputs
			// gives -2, so two inputs are removed.
			var value = count - InterchangeableInputs.Count - 1;

			if (!mValueConnected)
			{
				mValueConnected = true;
				var valuePort = GetPort(InterchangeableVariableDescriptors.InValuePortDescriptor) as IDesignTimeDataPort;
				if (valuePort != null)
					valuePort.ValueChanged += OnInPortValueChanged;
			}

			//
			// sanity check
			//
			if (count < 1)
				throw new ArgumentOutOfRangeException(nameof(count), "count");

			if (value > 0)
			{
				for (var ii = 0; ii < value; ii++)
				{
					mInputValues.Add(CreateInterchangeableInput(InterchangeableInputs.Count + ii + 2, type));
					if (mInputValues[mInputValues.Count - 1].CurrentContentType == InterchangeableInputType.Port)
					{
						var currentPort = mInputValues[mInputValues.Count - 1].CurrentContent as IDesignTimeDataPort;
						if (currentPort != null)
							currentPort.ValueChanged += OnInPortValueChanged;
					}

				}
			}
			else if (value < 0)
			{
				var inputValue = Math.Abs(value);
				for (var ii = 0; ii < inputValue; ii++)
				{
					if (mInputValues[mInputValues.Count - 1].CurrentContentType == InterchangeableInputType.Port)
					{
						var currentPort = mInputValues[mInputValues.Count - 1].CurrentContent as IDesignTimeDataPort;
						if (currentPort != null)
							currentPort.ValueChanged -= OnInPortValueChanged;
					}
					mInputValues.RemoveAt(mInputValues.Count - 1);
				}
			}

			SetInterchangeableInputs(mInputValues);
		}

		/// <summary>
		/// Product blocks get inputs that start as properties with a default of 1.0. All other
		/// types get inputs that start as ports, backed by a property with a default of 0.0.
		/// </summary>
		IDesignTimeInterchangeableInput CreateInterchangeableInput(int ii, IBlockType type)
		{
			var portDescriptor = new DoublePortDescriptor(string.Format("in_{0}", ii), string.Format("In{0}", ii),
														  PortDirection.In, AllowedPortModes.Both, null, 1, 1);
			var propertyDescriptor = type == ProductBlock.Type
										 ? (BlockPropertyDescriptor)new DoubleBlockPropertyDescriptor(string.Format("in_{0}", ii), string.Format("In{0}", ii), 1.0,
																									  WorkflowPropertyAccess.DesignTimeRuntimeReadable,
																									  string.Format("values of input {0}.", ii), null, new IBlockDataType[0])
										 : new DoubleBlockPropertyDescriptor(string.Format("in_{0}", ii), string.Format("In{0}", ii), 0.0,
																			 WorkflowPropertyAccess.DesignTimeRuntimeReadable,
																			 string.Format("values of input {0}.", ii), null, new IBlockDataType[0]);

			var descriptor = type == ProductBlock.Type
								 ? new InterchangeableInputDescriptor(portDescriptor, propertyDescriptor, InterchangeableInputType.Property)
								 : new InterchangeableInputDescriptor(portDescriptor, propertyDescriptor, InterchangeableInputType.Port);

			return type != ProductBlock.Type
					   ? descriptor.CreateDesignTimeInterchangeableInput(this, InterchangeableInputType.Port)
					   : descriptor.CreateDesignTimeInterchangeableInput(this, InterchangeableInputType.Property);
		}
		#endregion

		#region overrides

		 /// <summary>
		 /// called when a property changed
		 /// </summary>
		 protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			if (property.Descriptor == InterchangeableVariableDescriptors.InputCountPropertyDescriptor)
			{
				// The property value arrives as a boxed long, so it is unboxed as long before it
				// is narrowed to int.
				UpdateInputs((int)((long)property.Value), Type);
			}
		}

		/// <summary>
		/// called when the interchangeable input is about to be changed
		/// </summary>
		protected override void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
		{
			base.OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);
			// The handler is detached before the content leaves the port form, so the old port
			// stops calling it.
			if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
			{
				var currentPort = interchangeableInput.CurrentContent as IDesignTimeDataPort;
				if (currentPort != null)
					currentPort.ValueChanged -= OnInPortValueChanged;
			}
		}

		/// <summary>
		/// called when the interchangeable input has been changed
		/// </summary>
		protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
		{
			base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
			if (interchangeableInput.CurrentContentType == InterchangeableInputType.Port)
			{
				var currentPort = interchangeableInput.CurrentContent as IDesignTimeDataPort;
				if (currentPort != null)
				{
					// Removing the handler before adding it keeps it attached only once, even if
					// it was already subscribed.
					currentPort.ValueChanged -= OnInPortValueChanged;
					currentPort.ValueChanged += OnInPortValueChanged;
				}
			}
		}

		/// <summary>
		/// called when the block is about to be destroyed
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Detaches the handler from every port input and from the main value port.
			for (var ii = 0; ii < InterchangeableInputs.Count; ii++)
			{
				if (InterchangeableInputs[ii].CurrentContentType == InterchangeableInputType.Port)
				{
					var currentPort = InterchangeableInputs[ii].CurrentContent as IDesignTimeDataPort;
					if (currentPort != null)
						currentPort.ValueChanged -= OnInPortValueChanged;
				}
			}

			var valuePort = GetPort(InterchangeableVariableDescriptors.InValuePortDescriptor) as IDesignTimeDataPort;
			if (valuePort != null)
				valuePort.ValueChanged -= OnInPortValueChanged;
		}

		/// <summary>
		/// Values are ordered with the main value port first, then the inputs in list order. Null
		/// port values are skipped, but property values are always added. Any exception, such as a
		/// boxed non-double value, returns an empty list instead of a partial one.
		/// </summary>
		public List<double> GetValuesAsDouble()
		{
			try
			{
				var output = new List<double>();
				var inputValue = (IDesignTimeDataPort)GetPort(InterchangeableVariableDescriptors.InValuePortDescriptor);
				if (inputValue != null && inputValue.CurrentRuntimeValue != null)
				{
					output.Add((double)inputValue.CurrentRuntimeValue);
				}

				for (var ii = 0; ii < InterchangeableInputs.Count; ii++)
				{
					if (InterchangeableInputs[ii].CurrentContentType == InterchangeableInputType.Port)
					{
						var port = InterchangeableInputs[ii].CurrentContent as IDesignTimeDataPort;
						if (port != null && port.CurrentRuntimeValue != null)
						{
							output.Add((double)port.CurrentRuntimeValue);
						}
					}
					else if (InterchangeableInputs[ii].CurrentContentType == InterchangeableInputType.Property)
					{
						var property = InterchangeableInputs[ii].CurrentContent as IDesignTimeBlockProperty;
						if (property != null)
						{
							output.Add((double)property.Value);
						}
					}
				}

				return output;
			}
			catch (Exception e)
			{
				return new List<double>();
			}
		}
		#endregion
	}
}
