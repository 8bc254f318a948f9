using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using SympholightCore.Http.Core;
using Torverex.Contracts.Internal;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using SympholightCore.ENet.Management;

namespace A
{
  internal sealed class ApiRootHandler : SympholightCore.Http.Core.IHttpRequestHandler
  {
    private readonly SympholightCore.Http.Core.IHttpRequestHandler apiHandler;
    private readonly SympholightCore.Http.Core.IHttpRequestHandler licensesHandler;
    private readonly SympholightCore.Http.Core.IHttpRequestHandler deviceHandler;
    private readonly IENetSympholightDataProvider dataProvider;
    private readonly IPlatformFeatures platformFeatures;

    public ApiRootHandler(SympholightCore.Http.Core.IHttpRequestHandler apiHandler, SympholightCore.Http.Core.IHttpRequestHandler licensesHandler, SympholightCore.Http.Core.IHttpRequestHandler deviceHandler,
      IENetSympholightDataProvider dataProvider, IPlatformFeatures platformFeatures)
    {
      this.apiHandler = apiHandler;
      this.licensesHandler = licensesHandler;
      this.deviceHandler = deviceHandler;
      this.dataProvider = dataProvider;
      this.platformFeatures = platformFeatures;
    }

    public string Key { get; } = "/api";

    public bool RequiresAuthentication(HttpServer server, string url)
    {
      if (url == "/api")
      {
        return apiHandler.RequiresAuthentication(server, apiHandler.Key);
      }

      if (url == "/api/licenses")
      {
        return licensesHandler.RequiresAuthentication(server, licensesHandler.Key);
      }

      if (url == "/api/device")
      {
        return deviceHandler?.RequiresAuthentication(server, deviceHandler.Key) ?? false;
      }

      return false;
    }

    public void Handle(HttpContext context)
    {
      var url = context.Request.Url.AbsolutePath;
      if ((url == "") || (url == "/api"))
      {
        var page = new ApiIndexPage(dataProvider.LocalName, platformFeatures);
        context.SendAndClose(page.TransformText(), "text/html");
        return;
      }

      if (url == "/api")
      {
        apiHandler.Handle(context);
        return;
      }

      if (url == "/api/licenses")
      {
        licensesHandler.Handle(context);
        return;
      }

      if (url == "/api/device")
      {
        if (deviceHandler != null)
        {
          deviceHandler.Handle(context);
          return;
        }
      }

      context.CloseWithHttpError(HttpStatusCode.NotFound, "Resource requested does not exist.");
    }
  }

  [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
  internal class ApiIndexPage : ApiIndexPageBase
  {
    public readonly string ThirdPartyLicensesPath;
    private readonly string deviceName;
    public readonly string Copyright = DefaultCopyright;

    public ApiIndexPage(string deviceName, IPlatformFeatures platformFeatures)
    {
      this.deviceName = deviceName;
      ThirdPartyLicensesPath = platformFeatures.ThirdPartyLicensesDocumentPath;
    }

    private static readonly string DefaultCopyright = GetCopyright();

    public static readonly string AssemblyVersion =
      Assembly.GetExecutingAssembly().GetName().Version.ToString();

    public virtual string TransformText()
    {
      Write("<!DOCTYPE html>\r\n");
      Write("<html>\r\n");
      Write("<head>\r\n");
      Write("\t<meta name=\"viewport\" content=\"width=500, initial-scale=1.0, user-scalable=no\">\r\n");
      Write("\t<meta charset=\"UTF-8\">\r\n");
      Write("\t<title>C-PORT: " + ToStringHelper.ToStringWithCulture(DeviceName));
      Write("</title>\r\n");
      Write("\t<style>\r\n");
      Write("\t\tbody {\r\n");
      Write("\t\t\tmargin: 0;\r\n");
      Write("\t\t\tpadding: 5px;\r\n");
      Write("\t\t\tfont-family: arial;\r\n");
      Write("\t\t}\r\n");
      Write("\t\th1 {\r\n");
      Write("\t\t\tcolor: #194f80;\r\n");
      Write("\t\t\tmargin: 0;\r\n");
      Write("\t\t\tpadding: 5px;\r\n");
      Write("\t\t\tfont-size: 20pt;\r\n");
      Write("\t\t}\r\n");
      Write("\t\th2 {\r\n");
      Write("\t\t\tfont-size: 10pt;\r\n");
      Write("\t\t\tfont-weight: bold;\r\n");
      Write("\t\t\tmargin: 0;\r\n");
      Write("\t\t\tpadding: 5px;\r\n");
      Write("\t\t}\r\n");
      Write("\t\tul {\r\n");
      Write("\t\t\tmargin: 0;\r\n");
      Write("\t\t\tpadding: 0;\r\n");
      Write("\t\t}\r\n");
      Write("\t\tul > li {\r\n");
      Write("\t\t\tmargin: 0;\r\n");
      Write("\t\t\tpadding: 5px;\r\n");
      Write("\t\t\tfont-size: 12pt;\r\n");
      Write("\t\t\tfont-family: “Source Sans Pro”, Helvetica, Arial, sans-serif;\r\n");
      Write("\t\t}\r\n");
      Write("\t\tul > li > a, a:visited {\r\n");
      Write("\t\t\tcolor: #194f80;\r\n");
      Write("\t\t\ttext-decoration: none;\r\n");
      Write("\t\t}\r\n");
      Write("\t\t#device-hdr {\r\n");
      Write("\t\t\tdisplay: flex;\r\n");
      Write("\t\t\talign-items: center;\r\n");
      Write("\t\t\tgap: 5px;\r\n");
      Write("\t\t}\r\n");
      Write("\t</style>\r\n");
      Write("\t<script>\r\n");
      Write("\t\tasync function reboot() {\r\n");
      Write("\t\t\tvar reboot_el = document.getElementById('reboot');\r\n");
      Write("\t\t\ttry {\r\n");
      Write("\t\t\t\tvar data = new FormData();\r\n");
      Write("\t\t\t\tdata.append('action', 'reboot');\r\n");
      Write("\t\t\t\tconst response = await fetch('/api/device', { method: 'POST', body: data });\r\n\r\n");
      Write("\t\t\t\tconst json = await response.json();\r\n");
      Write("\t\t\t\tif (json.Success) {\r\n");
      Write("\t\t\t\t\tvar basename = document.location.href.replace(document.location.pathname, '');\r\n");
      Write("\t\t\t\t\tdocument.location.href = basename;\r\n");
      Write("\t\t\t\t\treturn;\r\n");
      Write("\t\t\t\t}\r\n");
      Write("\t\t\t}\r\n");
      Write("\t\t\tcatch (err) {\r\n");
      Write("\t\t\t\talert('An error occurred while rebooting:\\n\\n' + err.message + '\\n\\nPlease try again.');\r\n");
      Write("\t\t\t\treboot_el.disabled = false;\r\n");
      Write("\t\t\t}\r\n");
      Write("\t\t}\r\n");
      Write("\t</script>\r\n");
      Write("</head>\r\n");
      Write("<body>\r\n");
      Write("\t<h1 id=\"device-hdr\">\r\n");
      Write("\t\t<span>C-PORT</span>\r\n");
      Write("\t\t<button type=\"button\" class=\"cta\" id=\"reboot\" onclick=\"reboot()\">Reboot</button>\r\n");
      Write("\t</h1>\r\n");
      Write("\t<h2>Sympholight Core Software v" + ToStringHelper.ToStringWithCulture(AssemblyVersion) + " - SympholightWebApi v" + ToStringHelper.ToStringWithCulture(AssemblyVersion) + "</h2>\r\n");
      Write("\t<ul>\r\n");
      if (!string.IsNullOrEmpty(ThirdPartyLicensesPath))
      {
        Write("\t\t<li><a href=\"api/licenses\">Third-Party Software Licenses</a></li>\r\n");
      }

      Write("\t</ul>\r\n");
      Write("\t<p>");
      Write(ToStringHelper.ToStringWithCulture(Copyright));
      Write("</p>\r\n");
      Write("</body>\r\n");
      Write("</html>\r\n");
      return GenerationEnvironment.ToString();
    }

    public string DeviceName => deviceName;

    private static string GetCopyright()
    {
      var executingAssembly = Assembly.GetExecutingAssembly();
      var customAttributes = executingAssembly.GetCustomAttributes(false);
      foreach (var obj in customAttributes)
      {
        if (obj is AssemblyCopyrightAttribute assemblyCopyrightAttribute)
        {
          return assemblyCopyrightAttribute.Copyright;
        }
      }

      return "";
    }
  }

  [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
  internal class ApiIndexPageBase
  {
    private StringBuilder generationEnvironment;
    private CompilerErrorCollection errors;
    private List<int> indentLengths;
    private bool endsWithNewline;
    private IDictionary<string, object> session;
    private string currentIndent = "";
    private ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

    protected StringBuilder GenerationEnvironment
    {
      get
      {
        if (generationEnvironment == null)
        {
          generationEnvironment = new StringBuilder();
        }

        return generationEnvironment;
      }
      set => generationEnvironment = value;
    }

    public CompilerErrorCollection Errors
    {
      get
      {
        if (errors == null)
        {
          errors = new CompilerErrorCollection();
        }

        return errors;
      }
    }

    private List<int> IndentLengths
    {
      get
      {
        if (indentLengths == null)
        {
          indentLengths = new List<int>();
        }

        return indentLengths;
      }
    }

    public string CurrentIndent => currentIndent;

    public virtual IDictionary<string, object> Session
    {
      get => session;
      set => session = value;
    }

    public void Write(string text)
    {
      if (string.IsNullOrEmpty(text))
      {
        return;
      }

      if ((GenerationEnvironment.Length == 0) || endsWithNewline)
      {
        GenerationEnvironment.Append(currentIndent);
        endsWithNewline = false;
      }

      if (text.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
      {
        endsWithNewline = true;
      }

      if (currentIndent.Length == 0)
      {
        GenerationEnvironment.Append(text);
        return;
      }

      text = text.Replace(Environment.NewLine, Environment.NewLine + currentIndent);
      if (endsWithNewline)
      {
        GenerationEnvironment.Append(text, 0, text.Length - currentIndent.Length);
        return;
      }

      GenerationEnvironment.Append(text);
    }

    public void WriteLine(string text)
    {
      Write(text);
      GenerationEnvironment.AppendLine();
      endsWithNewline = true;
    }

    public void Write(string format, params object[] args)
    {
      Write(string.Format(CultureInfo.CurrentCulture, format, args));
    }

    public void WriteLine(string format, params object[] args)
    {
      WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
    }

    public void Error(string message)
    {
      var compilerError = new CompilerError();
      compilerError.ErrorText = message;
      Errors.Add(compilerError);
    }

    public void Warning(string message)
    {
      var compilerError = new CompilerError();
      compilerError.ErrorText = message;
      compilerError.IsWarning = true;
      Errors.Add(compilerError);
    }

    public void PushIndent(string indentText)
    {
      if (indentText == null)
      {
        throw new ArgumentNullException("indentText");
      }

      currentIndent += indentText;
      IndentLengths.Add(indentText.Length);
    }

    public string PopIndent()
    {
      var result = "";
      if (IndentLengths.Count > 0)
      {
        var indentLength = IndentLengths[IndentLengths.Count - 1];
        IndentLengths.RemoveAt(IndentLengths.Count - 1);
        if (indentLength > 0)
        {
          result = currentIndent.Substring(currentIndent.Length - indentLength);
          currentIndent = currentIndent.Remove(currentIndent.Length - indentLength);
        }
      }

      return result;
    }

    public void ClearIndent()
    {
      IndentLengths.Clear();
      currentIndent = "";
    }

    public ToStringInstanceHelper ToStringHelper => toStringHelper;

    public class ToStringInstanceHelper
    {
      private IFormatProvider formatProvider = CultureInfo.InvariantCulture;

      public ToStringInstanceHelper()
      {
      }

      public IFormatProvider FormatProvider
      {
        get => formatProvider;
        set
        {
          if (value != null)
          {
            formatProvider = value;
          }
        }
      }

      public string ToStringWithCulture(object objectToConvert)
      {
        if (objectToConvert == null)
        {
          throw new ArgumentNullException("objectToConvert");
        }

        var type = objectToConvert.GetType();
        var method = type.GetMethod("ToString", new[] {typeof(IFormatProvider)});
        if (method == null)
        {
          return objectToConvert.ToString();
        }

        return (string) method.Invoke(objectToConvert, new object[] {formatProvider});
      }
    }
  }
}
