/*
 * Design-time property for arrays of time-value pairs. Its Equals(objA, objB) compares two arrays
 * of equal length element by element with TimeValuePair.Equals.
 */
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class DesignTimeTimeValuePairArrayDataType : DesignTimeBlockProperty<TimeValuePair[]>
	{
		public DesignTimeTimeValuePairArrayDataType(BlockPropertyDescriptor<TimeValuePair[], TimeValuePair[]> description, IDesignTimeBlock owner, TimeValuePair[] initialValue)
			: base(description, owner, initialValue)
		{
		}

		public override bool Equals(object objA, object objB)
		{
			var valA = objA as TimeValuePair[];
			var valB = objB as TimeValuePair[];

			// Null on either side, including both sides null, counts as unequal, and so does any
			// value that is not a TimeValuePair array.
			if (valA == null || valB == null)
			{
				return false;
			}

			if (objB.GetType() != objA.GetType() || valA.Length != valB.Length)
			{
				return false;
			}

			for (var i = 0; i < valA.Length; i++)
			{
				if (!valA[i].Equals(valB[i]))
				{
					return false;
				}
			}

			return true;
		}
	}
}
