/*
 * Exposes the data-type instance EEK.kp for TimeValuePair arrays as E.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A
{
	internal static class EBX
	{
		public static readonly UEK<TimeValuePair[]> E = EEK.kp;
	}
}
