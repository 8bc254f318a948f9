/*
 * Renders an unordered HTML list with one item per ObjectEntry in Entries. Each item shows the
 * entry's name, type, ID and display name, and the name and ID become links when targets are
 * given. Callers fill Entries and then call TransformText, which appends to the inherited buffer
 * and returns its text. NextRowStyle alternates a whitespace prefix between items through
 * rowToggle. Neither the toggle nor the buffer is reset between calls.
 */
namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class ObjectListTemplate : ObjectListTemplateBase
	{
		
		public readonly System.Collections.Generic.List<ObjectEntry> Entries = new System.Collections.Generic.List<ObjectEntry>();
		
		/// <summary>
		/// Starts true because NextRowStyle reads the flag before flipping it. The first item gets
		/// the long whitespace string and the second gets eight spaces.
		/// </summary>
		private bool rowToggle = true;
		
		public ObjectListTemplate()
		{
		}
		
		public virtual string TransformText()
		{
			this.Write("<ul>");
			
			foreach(var entry in this.Entries)
			{
					
			this.Write("<li>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b>");
            // Only null suppresses the link, so an empty NameLink still produces an anchor with an
            // empty href. IDLink below follows the same rule.
            if (entry.NameLink != null)
            {
            this.Write("<a href=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(entry.NameLink));
            this.Write("\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(entry.Name));
            this.Write("</a>");
            }
            else
            {
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.Name));
            }
			this.Write("</b>: ");
			// Type, ID and DisplayName pass through ToStringWithCulture, so a null in any of them
			// throws ArgumentNullException.
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.Type));
			this.Write("</b>: ");
            if (entry.IDLink != null)
            {
            this.Write("<a href=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(entry.IDLink));
            this.Write("\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(entry.ID));
            this.Write("</a>");
            }
            else
            {
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.ID));
            }
			this.Write("</b>: ");
			this.Write(this.ToStringHelper.ToStringWithCulture(entry.DisplayName));
			this.Write("</li>");
			}
			this.Write("</ul>");
			return this.GenerationEnvironment.ToString();
		}
	    
	    /// <summary>
	    /// Returns the string for the current state and then flips, so successive items alternate,
	    /// starting with the long string.
	    /// </summary>
	    public string NextRowStyle()
	    {
	        string str = this.rowToggle ? "  												" : "        ";
	        this.rowToggle = !this.rowToggle;
	        return str;
	    }

		internal sealed class ObjectEntry
		{
			
			private readonly string name;
			
			private readonly string type;
			
			private readonly string id;
			
			private readonly string displayName;
			
			private readonly string nameLink;
			
			private readonly string idLink;
			
			public ObjectEntry(string name, string type, string id, string displayName, string nameLink, string idLink)
			{
				// Name and display name have '<', backslash and '/' replaced by entities; for
				// example, "x<y" becomes "x&lt;y". A null for either throws
				// NullReferenceException. Type, ID and both links are stored unchanged.
				this.name = name.Replace("<", "&lt;").Replace("\\", "&#92;").Replace("/", "&#47;");
				this.type = type;
				this.id = id;
				this.displayName = displayName.Replace("<", "&lt;").Replace("\\", "&#92;").Replace("/", "&#47;");
				this.nameLink = nameLink;
				this.idLink = idLink;
			}
			
			public string Name
			{
				get
				{
					return this.name;
				}
			}
			public string Type
			{
				get
				{
					return this.type;
				}
			}
			public string ID
			{
				get
				{
					return this.id;
				}
			}
			public string DisplayName
			{
				get
				{
					return this.displayName;
				}
			}
			public string NameLink
			{
				get
				{
					return this.nameLink;
				}
			}
			public string IDLink
			{
				get
				{
					return this.idLink;
				}
			}
		}
	}
}
