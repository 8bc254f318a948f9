namespace A {
	using System.Collections;
	using System.Web;

	/// <summary>
	/// Base of the UI page sections that show the values handed to them: the section's messages
	/// first, then a table of its values and of its lists.
	/// </summary>
	internal abstract class PageSectionTemplate : SympholightCore.Templates.TextTemplateBase {
		/// <summary>
		/// Writes a message paragraph, nothing for an empty message.
		/// </summary>
		protected void WriteMessage(string kind, object message) {
			string text = message == null ? null : this.ToStringHelper.ToStringWithCulture(message);
			if (!string.IsNullOrEmpty(text)) {
				this.Write("<p class=\"" + kind + "\">" + HttpUtility.HtmlEncode(text) + "</p>\r\n");
			}
		}

		/// <summary>
		/// Writes a table with one row per label and value, given in turns.
		/// </summary>
		protected void WriteValues(params object[] labelsAndValues) {
			this.Write("<table>\r\n");
			for (int i = 0; i + 1 < labelsAndValues.Length; i += 2) {
				this.Write("<tr><th>" + HttpUtility.HtmlEncode(labelsAndValues[i].ToString()) + "</th><td>" + this.Encode(labelsAndValues[i + 1]) + "</td></tr>\r\n");
			}
			this.Write("</table>\r\n");
		}

		/// <summary>
		/// Writes a table with one row per item; each item gives its cells.
		/// </summary>
		protected void WriteRows(IEnumerable items) {
			this.Write("<table>\r\n");
			if (items != null) {
				foreach (IRow item in items) {
					this.Write("<tr>");
					foreach (object cell in item.Cells) {
						this.Write("<td>" + this.Encode(cell) + "</td>");
					}
					this.Write("</tr>\r\n");
				}
			}
			this.Write("</table>\r\n");
		}

		private string Encode(object value) {
			return value == null ? string.Empty : HttpUtility.HtmlEncode(this.ToStringHelper.ToStringWithCulture(value));
		}

		/// <summary>
		/// A row of a section's list.
		/// </summary>
		internal interface IRow {
			object[] Cells { get; }
		}
	}
}
