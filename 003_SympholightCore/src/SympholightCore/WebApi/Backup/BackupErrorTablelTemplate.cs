/*
 * Renders a small error table whose two header cells hold Name and Message. Both values are set by
 * the constructor; TransformText writes them into the output buffer and returns its contents.
 */
#pragma warning disable 1591

namespace SympholightCore.WebApi.Backup
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "BackupErrorTablelTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupErrorTablelTemplate : BackupErrorTablelTemplateBase
    {
        
        #line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("<table class=\"error\"><th>");
            
            #line 4 "BackupErrorTablelTemplate.tt"
            // Name fills the first header cell and Message the second; no row element wraps them.
            this.Write(global::System.Net.WebUtility.HtmlEncode(this.ToStringHelper.ToStringWithCulture(Name)));
            
            #line default
            #line hidden
            
            #line 4 "BackupErrorTablelTemplate.tt"
this.Write("</th><th>");
            
            #line default
            #line hidden
            
            #line 4 "BackupErrorTablelTemplate.tt"
            this.Write(global::System.Net.WebUtility.HtmlEncode(this.ToStringHelper.ToStringWithCulture(Message)));
            
            #line default
            #line hidden
            
            #line 4 "BackupErrorTablelTemplate.tt"
this.Write("</th></table>");
            
            #line default
            #line hidden
            return this.GenerationEnvironment.ToString();
        }
        
        #line 6 "BackupErrorTablelTemplate.tt"

/// <summary>
/// Because the setters are private, Name and Message are set once by the constructor and cannot
/// change before TransformText runs.
/// </summary>
public string Name { get; private set; }

public string Message { get; private set; }

public BackupErrorTablelTemplate(string name, string message)
{
	this.Name = name;
	this.Message = message;
}

#line default
#line hidden
    }
}
