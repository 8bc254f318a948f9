namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System.CodeDom.Compiler;
using System.IO.Compression;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class ErrorPageTemplate : ErrorPageTemplateBase
{
    private readonly int _errorCode;

    private readonly string _errorName;

    private readonly string _errorDescription;

    private readonly string _errorResource;

    private readonly string _errorTime;

    private readonly string _serverString;

    public ErrorPageTemplate(
                int errorCode, 
                string errorName, 
                string errorDescription, 
                string errorResource,
                string errorTime, 
                string serverString)
    {
        this._errorCode = errorCode;
        this._errorName = errorName;
        this._errorDescription = errorDescription;
        this._errorResource = errorResource;
        this._errorTime = errorTime;
        this._serverString = serverString;
    }
    public virtual string TransformText()
    {
        this.Write(@"<!doctype html>
<html lang=""en"">
    <head>
        <meta http-equiv=""X-UA-Compatible"" content=""IE=edge""> 
        <meta charset=""utf-8"">        
        <title>404 - ");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ErrorCode)));
        this.Write(@" ");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ErrorName)));
        this.Write(@"</title>
    </head>
    <body>
        <h1>");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ErrorName)));
        this.Write(@"</h1>
        <p>");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ErrorDescription)));
        this.Write(@"</p>
        
        <p>");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ErrorResource)));
        this.Write(@"</p>
        
        <p>");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ErrorTime)));
        this.Write(@"</p>
        <p>");
        this.Write(this.ToStringHelper.ToStringWithCulture((this.ServerString)));
        this.Write(@"</p>
    </body>
</html>
");
        return this.GenerationEnvironment.ToString();
    }

    public int ErrorCode
    {
        get
        {
            return this._errorCode;
        }
    }

    public string ErrorName
    {
        get
        {
            return this._errorName;
        }
    }

    public string ErrorDescription
    {
        get
        {
            return this._errorDescription;
        }
    }

    public string ErrorResource
    {
        get
        {
            return this._errorResource;
        }
    }

    public string ErrorTime
    {
        get
        {
            return this._errorTime;
        }
    }

    public string ServerString
    {
        get
        {
            return this._serverString;
        }
    }
}
