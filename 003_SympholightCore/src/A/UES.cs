namespace A {
	using System.Collections.Generic;

	/// <summary>
	/// Template of a UI page section showing the network adapters.
	/// </summary>
	internal class UES : PageSectionTemplate {

		/// <summary>The rows of the list.</summary>
		public readonly List<CES> bzv = new List<CES>();
		public UES() {
		}

		public void N(string indent) {
			this.PushIndent(indent);
		}

		public string K() {
			this.WriteRows(this.bzv);
			return this.GenerationEnvironment.ToString();
		}

		/// <summary>A row of the list.</summary>
		internal sealed class CES : IRow {
			public CES(object name, object description, object hardwareAddress, object status, object addresses, object masks) {
				this.Cells = new[] { name, description, hardwareAddress, status, addresses, masks };
			}

			public object[] Cells { get; }
		}
	}
}
