using System;
using System.Collections.Generic;
using System.Linq;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   /// <summary>
   /// Keeps at most windowSize recent values and returns their arithmetic mean. (The time-window
   /// calculator in MovingAverageCalculator.cs keeps the name MovingAverageCalculator.)
   /// </summary>
   class InputCountMovingAverageCalculator : IMovingAverageCalculator
   {
      private LinkedList<double> inputValues = new LinkedList<double>();
      private double? defaultValue;
      private long windowSize;

      public InputCountMovingAverageCalculator(long windowSize, double? defaultValue = null)
      {
         this.defaultValue = defaultValue;
         this.windowSize = windowSize;
      }

      public double GetMovingAverage()
      {
         // While fewer than windowSize values are stored, the default is returned if one is set.
         // Without a default, an empty list returns 0/0, which is NaN.
         if (this.defaultValue != null && this.inputValues.Count < windowSize)
         {
            return (double)this.defaultValue;
         }
         else
         {
            double sum = 0;
            foreach (var value in this.inputValues)
            {
               sum = sum + value;
            }
            return sum / this.inputValues.Count;
         }
      }

      public void AddInputValue(double inputValue)
      {
         // Once the window is full, the oldest value is dropped before adding. With windowSize 3
         // and values 1, 2, 3, 4, the list holds 2, 3, 4 and the mean is 3. Count > 0 makes sure a
         // window size of 0 or less still stores one value.
         if (this.inputValues.Count > 0 && this.inputValues.Count >= windowSize)
         {
            this.inputValues.RemoveFirst();
            this.inputValues.AddLast(inputValue);
         }
         else
         {
            this.inputValues.AddLast(inputValue);
         }
      }

      public void SetDefaultValue(double? defaultValue)
      {
         this.defaultValue = defaultValue;
      }
   }
}
