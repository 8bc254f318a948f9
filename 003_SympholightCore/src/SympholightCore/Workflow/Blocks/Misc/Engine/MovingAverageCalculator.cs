/*
 * Computes the mean of the samples added within the last averageFilterTime seconds, and can return
 * a default value until that much time has passed since the first sample. Each sample carries a
 * whole-second timestamp from HighResolutionCounter, and samples are kept newest first in a linked
 * list. Each AddInputValue trims stale samples from the old end, and GetMovingAverage averages
 * whatever remains.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    internal class MovingAverageCalculator : IMovingAverageCalculator
    {
        private readonly Int32 _averageFilterTime;
        private readonly LinkedList<System.Tuple<Int64, Double>> _inputValues;
        private Double? _defaultValue;
        /// <summary>
        /// -1 until the first sample arrives; after that, the second of that sample, which ends the
        /// default-value period.
        /// </summary>
        private Int64 _firstRecordedValueTime = -1;

        public MovingAverageCalculator(Int32 averageFilterTime, Double? defaultValue = null)
        {
            _averageFilterTime = averageFilterTime;
            _inputValues = new LinkedList<System.Tuple<Int64, Double>>();
            _defaultValue = defaultValue;
        }

        public Double GetMovingAverage()
        {
            if (!_defaultValue.HasValue)
            {
                return CalculateMovingAverage();
            }

            // Example: a window of 10 and a first sample at second 100 give the default for calls
            // at second 105 and the average from second 110.
            if (_firstRecordedValueTime != -1 && HighResolutionCounter.Microseconds / 1000000 - _firstRecordedValueTime >= _averageFilterTime)
            {
                return CalculateMovingAverage();
            }

            return _defaultValue.Value;
        }

        public void AddInputValue(Double inputValue)
        {
            if (_firstRecordedValueTime == -1)
            {
                _firstRecordedValueTime = HighResolutionCounter.Microseconds / 1000000; // Resulting value is seconds
            }

            _inputValues.AddFirst(new System.Tuple<Int64, Double>(HighResolutionCounter.Microseconds / 1000000, inputValue));
            // Counts stale samples from the oldest end; the newest sample is never counted, so
            // adding a value never empties the list.
            var remove = RemoveItemsNotInThreshold(_inputValues.Last, 0);

            for (var i = 0; i < remove; ++i)
            {
                _inputValues.RemoveLast();
            }
        }

        public void SetDefaultValue(Double? defaultValue)
        {
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Walks from the oldest node toward newer ones while each is older than now minus the
        /// window. Example: window 10, now 100, and samples at 85, 88 and 95 give a count of 2.
        /// </summary>
        private Int32 RemoveItemsNotInThreshold(LinkedListNode<System.Tuple<Int64, Double>> next, Int32 removeCount)
        {
            // Check if the last value is older than the threshold
            if (next.Value.Item1 < HighResolutionCounter.Microseconds / 1000000 - _averageFilterTime && next.Previous != null)
            {
                return RemoveItemsNotInThreshold(next.Previous, removeCount + 1);
            }
            return removeCount;
        }

        private Double CalculateMovingAverage()
        {
            var sum = 0.0;

            foreach (var value in _inputValues)
            {
                sum += value.Item2;
            }

            // With no samples and no default value, this divides 0.0 by zero and yields NaN.
            return sum / _inputValues.Count;
        }
    }
}
