using SympholightCore.ShowManagement.Persistence.CooperationModel;

namespace A
{
	/// <summary>
	/// Base affinity with a priority, a string form of its identifier, matching and conversion to a
	/// persistent form.
	/// </summary>
	internal abstract class CooperationAffinity
	{
		private uint _priority;
		internal abstract string GetIdentifierString();

		internal abstract bool Matches(string identifier);

		internal uint Priority
		{
			get => _priority;
			set => _priority = value;
		}

		internal abstract PersistentCooperationAffinity ToPersistent();
	}
}
