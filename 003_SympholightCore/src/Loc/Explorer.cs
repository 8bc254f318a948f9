namespace Loc {
	/// <summary>
	///   The texts of the explorer. Their table is not in this source tree: each text is its key.
	/// </summary>
	internal static class Explorer {
		internal static class module_DongleM {
			internal static string explorer_moduleView_legacyEdition => nameof(explorer_moduleView_legacyEdition);
		}
	}
}
