namespace A {
	using System.Collections.Generic;

	/// <summary>
	/// Template of a UI page section showing the network adapters.
	/// </summary>
	internal class NetworkAdaptersSectionTemplate : PageSectionTemplate {

		/// <summary>The rows of the list.</summary>
		public readonly List<NetworkAdapterRow> Rows = new List<NetworkAdapterRow>();
		public NetworkAdaptersSectionTemplate() {
		}

		public string TransformText() {
			this.WriteRows(this.Rows);
			return this.GenerationEnvironment.ToString();
		}

		/// <summary>A row of the list.</summary>
		internal sealed class NetworkAdapterRow : IRow {
			public NetworkAdapterRow(object name, object description, object hardwareAddress, object status, object addresses, object masks) {
				this.Cells = new[] { name, description, hardwareAddress, status, addresses, masks };
			}

			public object[] Cells { get; }
		}
	}
}
