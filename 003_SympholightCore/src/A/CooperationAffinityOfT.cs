/*
 * Gives the affinity base a typed identifier. Both constructors set the priority to 1 before the
 * identifier is assigned.
 */
namespace A
{
	internal abstract class CooperationAffinity<TIdentifier> : CooperationAffinity
	{
		private TIdentifier _identifier;
		public delegate bool IdentifierParser(string stringIdentifier, out TIdentifier identifier);

		protected CooperationAffinity(TIdentifier identifier)
		{
			Priority = 1u;
			Identifier = identifier;
		}

		protected CooperationAffinity(string stringIdentifier, IdentifierParser parseFunction)
		{
			Priority = 1u;
			// When parsing fails, the identifier stays at its type's default value.
			if (parseFunction(stringIdentifier, out var identifier))
			{
				Identifier = identifier;
			}
		}

		public TIdentifier Identifier
		{
			get => _identifier;
			set => _identifier = value;
		}
	}
}
