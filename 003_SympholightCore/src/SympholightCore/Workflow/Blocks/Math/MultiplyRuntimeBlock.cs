/*
 * Multiplies or divides a chain of operands in order, starting from 1, and writes the outcome to
 * the Result port. The Operators string holds one character per operand: '*' multiplies and any
 * other character divides. PostOperatorsChanged turns that string into parallel integer and real
 * function lists. UpdateMultiplyingDataType picks real arithmetic when any operand or the result
 * is real and integer arithmetic otherwise, and it runs again as ports and properties are added or
 * removed. Operands that wait on other blocks go into the wait list and stop the result from being
 * written.
 */
using System;
using System.Collections.Generic;

using Torverex.Base;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;
using IntegerDataType = A.Int64BlockDataType;
using RealDataType = SympholightCore.Content.Workflow.DoubleDataType;

namespace SympholightCore.Workflow.Blocks.Math
{
    internal sealed partial class MultiplyRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeBlockProperty<string> _operatorsProperty;
        /// <summary>
        /// Length of the Operators string. It must equal the number of functions in each list,
        /// which Multiply checks.
        /// </summary>
        private int _operatorsCount = 0;
        /// <summary>
        /// Function i applies operator i to the running result and operand i. The list is rebuilt
        /// whenever Operators changes.
        /// </summary>
        private readonly List<Func<long, object, long>> _multiplyInteger = new List<Func<long, object, long>>();
        private readonly List<Func<double, object, double>> _multiplyReal = new List<Func<double, object, double>>();
        /// <summary>
        /// Integer until a real operand or result is seen.
        /// </summary>
        private IBlockDataType _multiplyingDataType = IntegerDataType.Instance;

        public MultiplyRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid blockId, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
            : base(owner, creator, MultiplyDescriptor.Descriptor, blockId, lastModificationToken, scheduleMode, runtimeId)
        {
            _operatorsProperty = (RuntimeBlockProperty<string>)GetProperty(MultiplyDescriptor.Operators);
            _operatorsCount = _operatorsProperty.Value.Length;
            PostOperatorsChanged();
        }

        private IBlockDataType MultiplyingDataType
        {
            get { return _multiplyingDataType; }
            set
            {
                // The setter lets the type move to Real from anything, but never from Real back to
                // Integer. UpdateMultiplyingDataType resets the field to Integer directly before
                // scanning, so a rescan can lower it again.
                if (_multiplyingDataType == IntegerDataType.Instance || value == RealDataType.Instance)
                {
                    _multiplyingDataType = value;
                }
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, Engine.RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            RuntimeDataPort result = GetPort<double, double>(MultiplyDescriptor.Result);
            if (_multiplyingDataType == RealDataType.Instance)
            {
                double res = 1.0;
                Multiply(ref waitingForBlocks, ref res, _multiplyReal);
                if (waitingForBlocks == null)
                {
                    // The outcome is converted to the Result port's own data type, whichever
                    // arithmetic mode was used.
                    Multiply(result, res);
                }
            }
            else if (_multiplyingDataType == IntegerDataType.Instance)
            {
                Int64 res = 1;
                Multiply(ref waitingForBlocks, ref res, _multiplyInteger);
                if (waitingForBlocks == null)
                {
                    Multiply(result, res);
                }
            }

            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            // Changing Operators rebuilds the function lists but does not schedule a run; any
            // other property change does schedule one.
            if (MultiplyDescriptor.Operators == property.Descriptor)
            {
                _operatorsCount = _operatorsProperty.Value.Length;
                PostOperatorsChanged();
            }
            else
            {
                Owner.ScheduleBlock(this);
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            UpdateMultiplyingDataType();
        }

        protected override void OnPortRemoved(RuntimePort port)
        {
            base.OnPortRemoved(port);
            UpdateMultiplyingDataType();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            UpdateMultiplyingDataType();
        }

        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);
            UpdateMultiplyingDataType();
        }

        /// <summary>
        /// Convert.ToInt64 on a double rounds to the nearest value, with halves going to even. So
        /// 2.5 is written as 2 and 3.5 as 4 to an integer Result port. A port of any other type
        /// receives nothing.
        /// </summary>
        private void Multiply<T>(RuntimeDataPort port, T value)
        {
            if (port.DataType == RealDataType.Instance)
            {
                ((RuntimeDataPort<double>)port).SetValueFromOwner(this, Convert.ToDouble(value));
            }
            else if (port.DataType == IntegerDataType.Instance)
            {
                ((RuntimeDataPort<Int64>)port).SetValueFromOwner(this, Convert.ToInt64(value));
            }
        }

        #region Private methods
        private void PostOperatorsChanged()
        {
            _multiplyInteger.Clear();
            _multiplyReal.Clear();
            for (int i = 0; i < _operatorsProperty.Value.Length; ++i)
            {
                if (_operatorsProperty.Value[i] == '*')
                {
                    _multiplyInteger.Add((result, value) => result * Convert.ToInt64(value));
                    _multiplyReal.Add((result, value) => result * Convert.ToDouble(value));
                }
                else
                {
                    _multiplyInteger.Add((result, value) => result / Convert.ToInt64(value));
                    _multiplyReal.Add((result, value) => result / Convert.ToDouble(value));
                }
            }


        }

        /// <summary>
        /// Finds the operand at a 0-based index by parsing the number after the first ten
        /// characters of each identifier and subtracting 1. A property match wins over a port.
        /// Returns null when neither matches, and Convert turns null into 0.
        /// </summary>
        private object GetOperandAt(int index, out List<RuntimeBlock> waitingFor)
        {
            waitingFor = null;
            object value = null;
            for (int i = 0; i < Properties.Count; ++i)
            {
                var schMult = Properties[i];
                if (schMult.Descriptor != MultiplyDescriptor.Operators && schMult.Descriptor != MultiplyDescriptor.ShowOperators)
                {
                    // Every property other than Operators and ShowOperators must have a number at
                    // that position, or int.Parse throws.
                    int substringIndex = int.Parse(schMult.Identifier.Substring(10)) - 1;
                    if (index == substringIndex)
                    {
                        value = schMult.Value;
                        break;
                    }
                }
            }

            if (value == null)
            {
                for (int i = 0; i < Ports.Count; ++i)
                {
                    var port = Ports[i] as RuntimeDataPort;
                    if (port != null && MultiplyDescriptor.Result != port.PortDescriptor)
                    {
                        int substringIndex = int.Parse(port.Identifier.Substring(10)) - 1;
                        if (index == substringIndex)
                        {
                            port.GetValue(port, out value, out waitingFor);
                            break;
                        }
                    }
                }
            }

            return value;
        }

        private void Multiply<T>(ref List<RuntimeBlock> waitingForBlocks, ref T result, List<Func<T, object, T>> multiplyList)
        {
            // Throws when the function lists and _operatorsCount are out of step.
            if (multiplyList.Count != _operatorsCount)
            {
                throw new ArgumentException(LocalizedMessages.MultiplyOperationCountError);
            }
            for (int i = 0; i < _operatorsCount; ++i)
            {
                List<RuntimeBlock> waitingFor;
                var operand = GetOperandAt(i, out waitingFor);

                // A waiting operand is skipped in the chain and its blocks are added to the wait
                // list, so RunInternal writes nothing.
                if (waitingFor == null)
                {
                    // Integer division truncates toward zero and throws on a zero operand. Real
                    // division gives infinity or NaN instead.
                    result = multiplyList[i](result, operand);
                }
                else // Recompute with new value later when someone in waitingFor list request's it.
                {
                    if (waitingForBlocks == null)
                    {
                        waitingForBlocks = new List<RuntimeBlock>(waitingFor);
                    }
                    else
                    {
                        waitingForBlocks.AddRange(waitingFor);
                    }
                }
            }
        }

        /// <summary>
        /// Scans ports first, and a real operand or Result port ends the scan at once. Properties
        /// are scanned only when no real port was found. Operand entries are recognised by
        /// Names.PortOperand in their identifier.
        /// </summary>
        private void UpdateMultiplyingDataType()
        {
            _multiplyingDataType = IntegerDataType.Instance;
            foreach (var port in Ports)
            {
                var dataPort = port as RuntimeDataPort;
                if (dataPort == null) continue;
                if (dataPort.Identifier.Contains(Names.PortOperand) || dataPort.PortDescriptor == MultiplyDescriptor.Result)
                {
                    if (dataPort.DataType == RealDataType.Instance)
                    {
                        MultiplyingDataType = RealDataType.Instance;
                        return;
                    }
                    else if (dataPort.DataType == IntegerDataType.Instance)
                    {
                        MultiplyingDataType = IntegerDataType.Instance;
                    }
                }

            }

            if (_multiplyingDataType != RealDataType.Instance)
            {
                foreach (var property in Properties)
                {
                    if (property.Identifier.Contains(Names.PortOperand))
                    {
                        if (property.Descriptor.Type == RealDataType.Instance)
                        {
                            MultiplyingDataType = RealDataType.Instance;
                            return;
                        }
                        else if (property.Descriptor.Type == IntegerDataType.Instance)
                        {
                            MultiplyingDataType = IntegerDataType.Instance;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
