using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using Torverex.Contracts.Internal;

namespace SympholightCore.Http.Device
{
  [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
  internal class HttpIndexPage : HttpIndexTemplateBase
  {
    public readonly string _thirdPartyLicensePath;
    private readonly string _deviceName;
    public readonly string _copyrightText = _copyright;

    public HttpIndexPage(string deviceName, IPlatformFeatures platformFeatures)
    {
      _deviceName = deviceName;
      _thirdPartyLicensePath = platformFeatures.ThirdPartyLicensesDocumentPath;
    }

    private static readonly string _copyright = LocateCopyright();
    public static readonly string _currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

    public virtual string TransformText()
    {
      Write("<!doctype html>\r\n<html lang=\"en-US\">\r\n<head>\r\n\t<meta charset=\"utf-8\">\r\n\t<title>");
      Write(ToStringHelper.ToStringWithCulture(DeviceName));
      Write(" - ");
      Write(ToStringHelper.ToStringWithCulture(_currentVersion));
      Write("</title>\r\n\t<style type=\"text/css\">\r\n\t\ta        { color:#fe3e33; font-weight:normal; text-decoration:none; }\r\n\t\ta:hover  { color:#131313; }\r\n\t\tlabel    { padding-left:20px; }\r\n\t\tinput    { color:#131313; }\r\n\t\ttable    { border-collapse:collapse; background-color:#f1f1f1; }\r\n\t\ttd       { border: 1px solid #e3e3e3; }\r\n\t\t.versions { background-color:#e0e0e0;border:1px solid #e3e3e3; }\r\n\t</style>\r\n</head>\r\n\r\n<body style=\"background-color:#262626;color:#ffffff;display:flex;flex-direction:column;justify-content:space-between;font-family:monaco,monospace; font-size:12px;justify-content:center; align-items:center;\">\r\n\r\n<div><img src=\"https://static.example/logo.svg\"></br></div>\r\n\t\t<table border=\"0\">\r\n\t\t\t<tr>\r\n\t\t\t\t<td><b>Version</b></td>\r\n\t\t\t\t<td>");
      Write(ToStringHelper.ToStringWithCulture(_currentVersion));
      Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td><b>Documentation</b></td>\r\n\t\t\t\t<td><a href=\"Torverex.Desktop.Webapi.html\">Torverex.Desktop.Webapi.html</a></td>\r\n\t\t\t</tr>    ");
      if (!string.IsNullOrEmpty(_thirdPartyLicensePath))
      {
        Write("<tr><td><b>3rd Party Licenses</b></td><td><a href=\"ThirdPartyLicenses.html\">ThirdPartyLicenses.html</a></td></tr>");
      }
      Write("\t\r\n\t\t</table>\r\n\t\t<p>");
      Write(ToStringHelper.ToStringWithCulture(_copyrightText));
      Write("</p>\r\n\t\t<p>Please read the <a href=\"Torverex.Desktop.Webapi.htm\">API Documentation</a> to proceed.</p>\r\n\r\n</body>\r\n</html>\r\n");
      return GenerationEnvironment.ToString();
    }

    public string DeviceName
    {
      get
      {
        return _deviceName;
      }
    }

    private static string LocateCopyright()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      object[] customAttributes = assembly.GetCustomAttributes(false);
      foreach (object attribute in customAttributes)
      {
        AssemblyCopyrightAttribute copyright = attribute as AssemblyCopyrightAttribute;
        if (copyright != null)
        {
          return copyright.Copyright;
        }
      }
      return "";
    }
  }
  [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "17.0.0.0")]
  internal class HttpIndexTemplateBase
  {
    private StringBuilder generationEnvironmentField;

    private CompilerErrorCollection errorsField;

    private List<int> indentLengthsField;

    private string currentIndentField = "";

    private bool endsWithNewline;

    private IDictionary<string, object> sessionField;

    protected StringBuilder GenerationEnvironment
    {
      get
      {
        if ((this.generationEnvironmentField == null))
        {
          this.generationEnvironmentField = new StringBuilder();
        }
        return this.generationEnvironmentField;
      }
      set
      {
        this.generationEnvironmentField = value;
      }
    }

    public CompilerErrorCollection Errors
    {
      get
      {
        if ((this.errorsField == null))
        {
          this.errorsField = new CompilerErrorCollection();
        }
        return this.errorsField;
      }
    }

    private List<int> indentLengths
    {
      get
      {
        if ((this.indentLengthsField == null))
        {
          this.indentLengthsField = new List<int>();
        }
        return this.indentLengthsField;
      }
    }

    public string CurrentIndent
    {
      get
      {
        return this.currentIndentField;
      }
    }

    public virtual IDictionary<string, object> Session
    {
      get
      {
        return this.sessionField;
      }
      set
      {
        this.sessionField = value;
      }
    }

    public void Write(string textToAppend)
    {
      if (string.IsNullOrEmpty(textToAppend))
      {
        return;
      }
      // If we're starting off, or if the previous text ended with a newline,
      // we have to append the current indent first.
      if (((this.GenerationEnvironment.Length == 0)
                  || this.endsWithNewline))
      {
        this.GenerationEnvironment.Append(this.currentIndentField);
        this.endsWithNewline = false;
      }
      // Check if the current text ends with a newline
      if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
      {
        this.endsWithNewline = true;
      }
      // This is an optimization. If the current indent is "", then we don't have to do any
      // of the more complex stuff further down.
      if ((this.currentIndentField.Length == 0))
      {
        this.GenerationEnvironment.Append(textToAppend);
        return;
      }
      // Everywhere there is a newline in the text, add an indent after it
      textToAppend = textToAppend.Replace(Environment.NewLine, (Environment.NewLine + this.currentIndentField));
      // If the text ends with a newline, then we should strip off the indent added at the very end
      // because the appropriate indent will be added when the next time Write() is called
      if (this.endsWithNewline)
      {
        this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndentField.Length));
      }
      else
      {
        this.GenerationEnvironment.Append(textToAppend);
      }
    }

    public void WriteLine(string textToAppend)
    {
      this.Write(textToAppend);
      this.GenerationEnvironment.AppendLine();
      this.endsWithNewline = true;
    }

    public void Write(string format, params object[] args)
    {
      this.Write(string.Format(CultureInfo.CurrentCulture, format, args));
    }

    public void WriteLine(string format, params object[] args)
    {
      this.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
    }

    public void Error(string message)
    {
      System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
      error.ErrorText = message;
      this.Errors.Add(error);
    }

    public void Warning(string message)
    {
      System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
      error.ErrorText = message;
      error.IsWarning = true;
      this.Errors.Add(error);
    }

    public void PushIndent(string indent)
    {
      if ((indent == null))
      {
        throw new ArgumentNullException("indent");
      }
      this.currentIndentField = (this.currentIndentField + indent);
      this.indentLengths.Add(indent.Length);
    }

    public string PopIndent()
    {
      string returnValue = "";
      if ((this.indentLengths.Count > 0))
      {
        int indentLength = this.indentLengths[(this.indentLengths.Count - 1)];
        this.indentLengths.RemoveAt((this.indentLengths.Count - 1));
        if ((indentLength > 0))
        {
          returnValue = this.currentIndentField.Substring((this.currentIndentField.Length - indentLength));
          this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - indentLength));
        }
      }
      return returnValue;
    }

    public void ClearIndent()
    {
      this.indentLengths.Clear();
      this.currentIndentField = "";
    }
    #region ToString Helpers

    public class ToStringInstanceHelper
    {
      private System.IFormatProvider formatProviderField = CultureInfo.InvariantCulture;

      public System.IFormatProvider FormatProvider
      {
        get
        {
          return this.formatProviderField;
        }
        set
        {
          if ((value != null))
          {
            this.formatProviderField = value;
          }
        }
      }

      public string ToStringWithCulture(object objectToConvert)
      {
        if ((objectToConvert == null))
        {
          throw new System.ArgumentNullException("objectToConvert");
        }
        System.Type type = objectToConvert.GetType();
        System.Reflection.MethodInfo methInfo = type.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
        if ((methInfo == null))
        {
          return objectToConvert.ToString();
        }
        else
        {
          return ((string)(methInfo.Invoke(objectToConvert, new object[] {
                            this.formatProviderField})));
        }
      }
    }

    private HttpIndexTemplateBase.ToStringInstanceHelper toStringHelperField = new HttpIndexTemplateBase.ToStringInstanceHelper();

    public HttpIndexTemplateBase.ToStringInstanceHelper ToStringHelper
    {
      get
      {
        return this.toStringHelperField;
      }
    }
    #endregion
  }
}
