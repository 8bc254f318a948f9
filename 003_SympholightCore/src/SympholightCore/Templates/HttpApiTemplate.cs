/*
 * Renders an HTML fragment that lists callable methods. It writes optional failure and success
 * banners, then one list item per MethodEntry in Methods. Each item has a bold name and a
 * description, plus a nested parameter list when the entry has parameters. Callers fill Methods
 * and then call TransformText, which writes everything through the inherited Write into one buffer
 * and returns its text. NextRowStyle and CurrentRowStyle share rowToggle, so an entry and its
 * parameter list get the same whitespace prefix, and the prefix alternates between entries.
 * Neither the buffer nor the toggle is reset, so a second TransformText on one instance appends a
 * second render after the first.
 */
namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class HttpApiTemplate : HttpApiTemplateBase
	{
		
		/// <summary>
		/// Starts false, and NextRowStyle flips it before reading it. The first entry therefore
		/// gets the long whitespace string and the second gets the eight-space one.
		/// </summary>
		private bool rowToggle;
		
		/// <summary>
		/// The caller fills this before TransformText. An empty list still yields the banners
		/// followed by an empty list element.
		/// </summary>
		public readonly System.Collections.Generic.List<MethodEntry> Methods = new System.Collections.Generic.List<MethodEntry>();

		private readonly string failureMessage;

		private readonly string successMessage;
		
		public HttpApiTemplate(string failureMessage = null, string successMessage = null)
		{
			this.failureMessage = failureMessage;
			this.successMessage = successMessage;
		}
		
		public virtual string TransformText()
		{
			// Both null and empty messages skip the banner. This also keeps a null message away
			// from ToStringWithCulture, which throws on null.
			if ((string.IsNullOrEmpty(this.FailureMessage) == false))
			{
				this.Write("<div class=\"failure\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
				this.Write("</div>");
			}
			this.Write("\r\n");
			if ((string.IsNullOrEmpty(this.SuccessMessage) == false))
			{
				this.Write("<div class=\"success\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.SuccessMessage));
				this.Write("</div>");
			}
			this.Write("\r\n<ul>");
			
			foreach(var entry in this.Methods)
			{
					
			this.Write("<li>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b>");
            // The same Count test appears again below. With no parameters the name itself is the
            // link; with parameters the link wraps the nested list instead.
            if (entry.Parameters.Count == 0)
            {
            this.Write("<a href=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(entry.MethodCallLink));
            this.Write("\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(entry.Name));
            this.Write("</a>");
            }
            else
            {
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.Name));
            }
			this.Write("</b>: ");
			// The description is written as given and must not be null, or ToStringWithCulture
			// throws ArgumentNullException.
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.Description));
			this.Write("<br/>");
		if (entry.Parameters.Count > 0) {
			this.Write("<ul>");
			// CurrentRowStyle reads the state NextRowStyle just set for this entry without
			// flipping it, so the nested list repeats its parent's prefix.
			this.Write(this.ToStringHelper.ToStringWithCulture(this.CurrentRowStyle()));
			this.Write("<a href=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.MethodCallLink));
			this.Write("\">");
			foreach (var parameter in entry.Parameters) {
			this.Write("<li>");
			this.Write(this.ToStringHelper.ToStringWithCulture(parameter.Item1));
			this.Write(" (<i>");
			this.Write(this.ToStringHelper.ToStringWithCulture(parameter.Item1));
			this.Write("</i>, ");
			this.Write(this.ToStringHelper.ToStringWithCulture(parameter.Item2));
			this.Write(", <i>");
			this.Write(this.ToStringHelper.ToStringWithCulture(parameter.Item3));
			this.Write("</i>)</li>");
			}
			this.Write("</a></ul>");
		}}
			this.Write("</ul>");
			return this.GenerationEnvironment.ToString();
		}

		public string FailureMessage
		{
			get
			{
				return this.failureMessage;
			}
		}
		public string SuccessMessage
		{
			get
			{
				return this.successMessage;
			}
		}

		/// <summary>
		/// Flips first, then returns the string for the new state. Going from false to true gives
		/// the long string; going from true to false gives eight spaces.
		/// </summary>
		public string NextRowStyle()
		{
			this.rowToggle = (this.rowToggle == false);
			if ((this.rowToggle == false))
			{
				return "        ";
			}
			return "  												";
		}

		public string CurrentRowStyle()
		{
			if ((this.rowToggle == false))
			{
				return "        ";
			}
			return "  												";
		}

		internal sealed class MethodEntry
		{
			
			private readonly string name;
			
			private readonly string description;

			private readonly string methodCallLink;

			public readonly System.Collections.Generic.List<System.Tuple<string, string, string>> Parameters = new System.Collections.Generic.List<System.Tuple<string, string, string>>();

			public MethodEntry(string name, string description, string methodCallLink)
			{
				// Replaces '<', backslash and '/' with entities, in that order. The entities
				// introduced contain none of these characters, so nothing is escaped twice.
				// Example: "a/b<c" becomes "a&#47;b&lt;c". A null name throws
				// NullReferenceException. Description and link are stored unchanged.
				this.name = name.Replace("<", "&lt;").Replace("\\", "&#92;").Replace("/", "&#47;");
				this.description = description;
				this.methodCallLink = methodCallLink;
			}

			public string Name
			{
				get
				{
					return this.name;
				}
			}
			public string Description
			{
				get
				{
					return this.description;
				}
			}
			public string MethodCallLink
			{
				get
				{
					return this.methodCallLink;
				}
			}
		}
	}
}
