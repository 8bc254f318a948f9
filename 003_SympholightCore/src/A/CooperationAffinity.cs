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

		/// <summary>
		/// The identifier as text: the key under which a cooperation device keeps the affinity.
		/// </summary>
		internal string GetIdentifier() => GetIdentifierString();

		/// <summary>
		/// Takes another identifier given as text; false when the text is no valid identifier of
		/// this affinity (the identifier then stays).
		/// </summary>
		internal abstract bool ReplaceIdentifier(string identifier);

		internal uint Priority
		{
			get => _priority;
			set => _priority = value;
		}

		internal abstract PersistentCooperationAffinity ToPersistent();
	}
}
