using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using System.Linq;

namespace SympholightCore.Workflow.Blocks.SumSubtractElements
{
    internal sealed partial class SumSubtractElementsRuntimeBlock : LongExecutingRuntimeBlock
    {
        /// <summary>
        /// Type of the operands. Once it is no longer the long type, only the double type is accepted.
        /// </summary>
        private IBlockDataType DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                if (dataType == BlockPropertyLongType.SingletonInstance)
                {
                    dataType = value;
                    return;
                }
                if (value == BlockPropertyDoubleType.SingletonInstance)
                {
                    dataType = value;
                }
            }
        }

        protected override bool RunInternal(
                                            object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            // The result port is always fetched as a double port, but SetValue checks the port's
            // actual data type before writing, so a long result port still receives an Int64.
            RuntimeDataPort resultPort = this.GetPort<double, double>(SumSubtractElements.ResultPort);

            // Double arithmetic is chosen as soon as any operand or the result is double;
            // otherwise everything is computed as long.
            if (DataType == BlockPropertyDoubleType.SingletonInstance)
            {
                double result = 0.0;

                // For every position in the operation sequence, calculate the sum/subtraction of the ports or properties with
                // respective positions.
                CalculateResult(ref waitingForBlocks, ref result, operations);

                // If the result is not being awaited on, then set the value on the result port
                if (waitingForBlocks == null)
                {
                    SetValue(resultPort, result);
                }
            }
            else if (DataType == BlockPropertyLongType.SingletonInstance)
            {
                long result = 0L;

                // For every position in the operation sequence, calculate the sum/subtraction of the ports or properties with
                // respective positions.
                CalculateResult(ref waitingForBlocks, ref result, operationsLong);

                // If the result is not being awaited on, then set the value on the result port
                if (waitingForBlocks == null)
                {
                    SetValue(resultPort, result);
                }
            }

            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (SumSubtractElements.OperationsProperty == property.Descriptor)
            {
                // operationsCount is taken from the string length and must match the lists built
                // next, or CalculateResult throws.
                operationsCount = operationsProp.Value.Length;
                InitializeOperationsList();
            }
            else
            {
                //Rescheduling of properties other that OperationSequenceProperty
                Owner.ScheduleBlock(this);
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            InitializeType();
        }

        protected override void OnPortRemoved(RuntimePort port)
        {
            base.OnPortRemoved(port);
            InitializeType();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            InitializeType();
        }

        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);
            InitializeType();
        }

        /// <summary>
        /// Sets the value of the port with the result of the operation.
        /// </summary>
        /// <typeparam name="T">Data type of the port.</typeparam>
        /// <param name="resultPort">Port receiving the result.</param>
        /// <param name="result">Result of the summation/subtraction of ports/properties.</param>
        private void SetValue<T>(RuntimeDataPort resultPort, T result)
        {
            if (resultPort.DataType == BlockPropertyDoubleType.SingletonInstance)
            {
                RuntimeDataPort<double> port = (RuntimeDataPort<double>)resultPort;
                port.SetValueFromOwner(this, Convert.ToDouble(result));
            }
            else if (resultPort.DataType == BlockPropertyLongType.SingletonInstance)
            {
                RuntimeDataPort<long> port = (RuntimeDataPort<long>)resultPort;
                port.SetValueFromOwner(this, Convert.ToInt64(result));
            }
        }

        /// <summary>
        /// Creates a list with the mathematical operations to be performed between ports and properties.
        /// </summary>
        private void InitializeOperationsList()
        {
            operationsLong.Clear();
            operations.Clear();
            for (int i = 0; i < operationsProp.Value.Length; ++i)
            {
                // Every character other than '+' counts as subtraction. "+-+" means 0 + e1 - e2 +
                // e3, since the running result starts at zero.
                if (operationsProp.Value[i] == '+')
                {
                    operationsLong.Add((res, elem) => res + Convert.ToInt64(elem));
                    operations.Add((res, elem) => res + Convert.ToDouble(elem));
                }
                else
                {
                    operationsLong.Add((res, elem) => res - Convert.ToInt64(elem));
                    operations.Add((res, elem) => res - Convert.ToDouble(elem));
                }
            }
        }

        /// <summary>
        /// Gets the value of the element in the <paramref name="position"/> of either the parameters property only or the
        /// parameters property list followed by the inputs port list. If the element in the specified index happens to be
        /// an output port, the waitingForBlocks parameter will contain a list of blocks awaited on. If no value is intended
        /// to be returned on this function call, the value returned must be left as null in order to retrieve the value
        /// on the next call of the Run function.
        /// </summary>
        /// <param name="position">Position to retrieve the value from.</param>
        /// <param name="waitingForBlocks">List of blocks awaited on.</param>
        /// <returns>The value of the element on the specified position.</returns>
        private object GetValue(int position, out List<RuntimeBlock> waitingForBlocks)
        {
            waitingForBlocks = null;
            object value = null;

            // First parse the properties
            for (int i = 0; i < Properties.Count; ++i)
            {
                RuntimeBlockProperty property = Properties[i];
                if (property.Descriptor != SumSubtractElements.OperationsProperty &&
                    property.Descriptor != DynamicArgumentBlock.ParameterCount)
                {
                    // Assumes the first 11 characters of every dynamic identifier are a fixed
                    // prefix followed by the number; an identifier shorter than that or not
                    // numeric after it throws.
                    string numberString = property.Identifier.Substring(11);
                    int index = int.Parse(numberString) - 1;

                    if (position == index)
                    {
                        value = property.Value;
                        break;
                    }
                }
            }

            // If the value did not match with a property, we start looking on the ports
            if (value == null)
            {
                for (int i = 0; i < Ports.Count; ++i)
                {
                    RuntimeDataPort port = Ports[i] as RuntimeDataPort;
                    // Skipping the result output port
                    if (port != null && port.PortDescriptor != SumSubtractElements.ResultPort)
                    {
                        string numberString = port.Identifier.Substring(11);
                        int index = int.Parse(numberString) - 1;

                        if (position == index)
                        {
                            port.GetValue(port, out value, out waitingForBlocks);
                            break;
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Calculates the summation/subtraction of all the elements in the properties and port inputs.
        /// </summary>
        /// <typeparam name="T">Type of the result value.</typeparam>
        /// <param name="waitingForBlocks">List of blocks that the block is awaiting on. If all values have been retrieved, it will
        /// be null.</param>
        /// <param name="result">Result of the calculation between all elements of the block.</param>
        /// <param name="operationsList">List of operations to be performed among all elements.</param>
        private void CalculateResult<T>(ref List<RuntimeBlock> waitingForBlocks,
                                        ref T result,
                                        List<Func<T, object, T>> operationsList)
        {
            // A mismatch means the operation lists were rebuilt for a different operation string
            // than the one counted.
            if (operationsList.Count != operationsCount)
            {
                throw new ArgumentException(SympholightCoreResources.InvalidOperation);
            }

            for (int i = 0; i < operationsCount; ++i)
            {
                List<RuntimeBlock> blocks;

                // GetValue will retrieve either the value of the i-th position from the Parameters Property if it is
                // on the first positions of the sequence, or from the inputs ports. If the element is an input port
                // with no value, it will show on the blocks list.
                object value = GetValue(i, out blocks);

                // Once an element in the execution sequence is linked to a property
                if (blocks == null)
                {
                    // A position with no matching property or port gives a null value; the
                    // conversions turn null into 0, so such a position contributes nothing.
                    result = operationsList[i](result, value);
                }
                else
                {
                    if (waitingForBlocks != null)
                    {
                        waitingForBlocks.AddRange(blocks);
                    }
                    else
                    {
                        waitingForBlocks = new List<RuntimeBlock>(blocks);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the datatype of the operation.
        /// </summary>
        private void InitializeType()
        {
            dataType = BlockPropertyLongType.SingletonInstance;

            foreach (var port in Ports)
            {
                RuntimeDataPort dataPort = port as RuntimeDataPort;
                if (dataPort != null)
                {
                    //Firt we try to set the type with the input ports
                    if (dataPort.Identifier.Contains(DynamicArgumentBlock.PortNamePrefix) ||
                        (dataPort.PortDescriptor == SumSubtractElements.ResultPort))
                    {
                        if (dataPort.DataType == BlockPropertyDoubleType.SingletonInstance)
                        {
                            DataType = BlockPropertyDoubleType.SingletonInstance;
                            break;
                        }
                        else if (dataPort.DataType == BlockPropertyLongType.SingletonInstance)
                        {
                            DataType = BlockPropertyLongType.SingletonInstance;
                        }
                    }
                }
            }

            if (dataType != BlockPropertyDoubleType.SingletonInstance)
            {
                foreach (var property in Properties)
                {
                    if (property.Identifier.Contains(DynamicArgumentBlock.PortNamePrefix))
                    {
                        if (property.Descriptor.Type == BlockPropertyDoubleType.SingletonInstance)
                        {
                            DataType = BlockPropertyDoubleType.SingletonInstance;
                            break;
                        }
                        else if (property.Descriptor.Type == BlockPropertyLongType.SingletonInstance)
                        {
                            DataType = BlockPropertyLongType.SingletonInstance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Property holding the sequence of operations to be performed between the elements of the block.
        /// </summary>
        private readonly RuntimeBlockProperty<string> operationsProp;

        /// <summary>
        /// Number of operations to be performed between the elements of the block.
        /// </summary>
        private int operationsCount;

        /// <summary>
        /// List of mathematical operations to be performed between ports and properties when a
        /// long value is required.
        /// </summary>
        private readonly List<Func<long, object, long>> operationsLong = new List<Func<long, object, long>>();

        /// <summary>
        /// List of mathematical operations to be performed between ports and properties.
        /// </summary>
        private readonly List<Func<double, object, double>> operations = new List<Func<double, object, double>>();

        /// <summary>
        /// Type of the operands.
        /// </summary>
        private IBlockDataType dataType;
    }

    internal sealed class SumSubtractElementsFactory : RuntimeBlockFactory
    {
        private SumSubtractElementsFactory() : base(SumSubtractElements.Descriptor)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(
                                                          RuntimeWorkflowModel owner,
                                                          INotifyInitialized notifier,
                                                          Guid blockID,
                                                          object blockDescriptorInstance,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid scheduleModeGroupId)
        {
            return new SumSubtractElementsRuntimeBlock(
                owner,
                notifier,
                blockID,
                blockDescriptorInstance,
                scheduleMode,
                scheduleModeGroupId);
        }

        public static SumSubtractElementsFactory Instance = new SumSubtractElementsFactory();
    }
}
