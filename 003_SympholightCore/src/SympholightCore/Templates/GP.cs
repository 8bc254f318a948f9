namespace SympholightCore.Templates
{
	using System;
	using System.CodeDom.Compiler;
	
	[GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class QueryTemplateBase
	{
		private global::System.Text.StringBuilder generationEnvironmentField;
		
		private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		
		private global::System.Collections.Generic.List<int> indentLengthsField;
		
		private bool endsWithNewline;
		
		private global::System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private string currentIndentField = "";
		
		private global::SympholightCore.Templates.QueryTemplateBase.ToStringInstanceHelper toStringHelperField = new global::SympholightCore.Templates.QueryTemplateBase.ToStringInstanceHelper();
		
		protected global::System.Text.StringBuilder GenerationEnvironment
		{
			get
			{
				if ((this.generationEnvironmentField == null))
				{
					this.generationEnvironmentField = new global::System.Text.StringBuilder();
				}
				return this.generationEnvironmentField;
			}
			set
			{
				this.generationEnvironmentField = value;
			}
		}
		
		public global::System.CodeDom.Compiler.CompilerErrorCollection Errors
		{
			get
			{
				if ((this.errorsField == null))
				{
					this.errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
				}
				return this.errorsField;
			}
		}
		
		private global::System.Collections.Generic.List<int> indentLengths
		{
			get
			{
				if ((this.indentLengthsField == null))
				{
					this.indentLengthsField = new global::System.Collections.Generic.List<int>();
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
		
		public virtual global::System.Collections.Generic.IDictionary<string, object> Session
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
			if (((this.GenerationEnvironment.Length == 0) 
						|| this.endsWithNewline))
			{
				this.GenerationEnvironment.Append(this.currentIndentField);
				this.endsWithNewline = false;
			}
			if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
			{
				this.endsWithNewline = true;
			}
			if ((this.currentIndentField.Length == 0))
			{
				this.GenerationEnvironment.Append(textToAppend);
				return;
			}
			textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndentField));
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
			string val = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args);
			this.Write(val);
		}
		
		public void WriteLine(string format, params object[] args)
		{
			string val = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args);
			this.WriteLine(val);
		}
		
		public void Error(string message)
		{
			global::System.CodeDom.Compiler.CompilerError val = new global::System.CodeDom.Compiler.CompilerError();
			val.ErrorText = message;
			this.Errors.Add(val);
		}
		
		public void Warning(string message)
		{
			global::System.CodeDom.Compiler.CompilerError val = new global::System.CodeDom.Compiler.CompilerError();
			val.ErrorText = message;
			val.IsWarning = true;
			this.Errors.Add(val);
		}
		
		public void PushIndent(string value)
		{
			if ((value == null))
			{
				throw new global::System.ArgumentNullException(@"value");
			}
			this.currentIndentField = (this.currentIndentField + value);
			this.indentLengths.Add(value.Length);
		}
		
		public string PopIndent()
		{
			string result = "";
			if ((this.indentLengths.Count > 0))
			{
				int idx = this.indentLengths[(this.indentLengths.Count - 1)];
				this.indentLengths.RemoveAt((this.indentLengths.Count - 1));
				if ((idx > 0))
				{
					result = this.currentIndentField.Substring((this.currentIndentField.Length - idx));
					this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - idx));
				}
			}
			return result;
		}
		
		public void ClearIndent()
		{
			this.indentLengths.Clear();
			this.currentIndentField = "";
		}
		
		public global::SympholightCore.Templates.QueryTemplateBase.ToStringInstanceHelper ToStringHelper
		{
			get
			{
				return this.toStringHelperField;
			}
		}
		
		public class ToStringInstanceHelper
		{
			private global::System.IFormatProvider formatProviderField = global::System.Globalization.CultureInfo.InvariantCulture;
			
			public global::System.IFormatProvider FormatProvider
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
			
			public string ToStringWithCulture(object value)
			{
				if ((value == null))
				{
					throw new global::System.ArgumentNullException(@"value");
				}
				global::System.Reflection.MethodInfo method = value.GetType().GetMethod("ToString", new global::System.Type[] {
							typeof(global::System.IFormatProvider)});
				if ((method == null))
				{
					return value.ToString();
				}
				else
				{
					return ((string)(method.Invoke(value, new object[] {
								this.formatProviderField})));
				}
			}
		}
	}
}
namespace SympholightCore.Templates
{
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class DiskSpaceTemplate : DiskSpaceTemplateBase
	{
		private readonly int usedSpace;
		
		private readonly string availableSpaceDescription;
		
		private readonly string successMessage;
		
		public DiskSpaceTemplate(int usedSpace, string availableSpaceDescription, string successMessage = null)
		{
			this.usedSpace = usedSpace;
			this.availableSpaceDescription = availableSpaceDescription;
			this.successMessage = successMessage;
		}
		
		public virtual string TransformText()
		{
			if (!string.IsNullOrEmpty(this.SuccessMessage))
			{
				this.Write("<div class=\"sh_success\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.SuccessMessage));
				this.Write("</div>\r\n");
			}
			this.Write("    <div>Doporučen prostor na disku: ");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.AvailableSpaceDescription));
			this.Write(".\r\n        Zbývá: <span id=\"sh_space_message\">");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.UsedSpace));
			this.Write(" GB</span></div>\r\n");
			return this.GenerationEnvironment.ToString();
		}
		
		public int UsedSpace
		{
			get
			{
				return this.usedSpace;
			}
		}
		
		public string AvailableSpaceDescription
		{
			get
			{
				return this.availableSpaceDescription;
			}
		}
		
		public string SuccessMessage
		{
			get
			{
				return this.successMessage;
			}
		}
	}
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class DiskSpaceTemplateBase
	{
		private global::System.Text.StringBuilder generationEnvironmentField;
		
		private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		
		private global::System.Collections.Generic.List<int> indentLengthsField;
		
		private string currentIndentField = "";
		
		private bool endsWithNewline;
		
		private global::System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private global::SympholightCore.Templates.DiskSpaceTemplateBase.ToStringInstanceHelper toStringHelperField = new global::SympholightCore.Templates.DiskSpaceTemplateBase.ToStringInstanceHelper();
		
		protected global::System.Text.StringBuilder GenerationEnvironment
		{
			get
			{
				if ((this.generationEnvironmentField == null))
				{
					this.generationEnvironmentField = new global::System.Text.StringBuilder();
				}
				return this.generationEnvironmentField;
			}
			set
			{
				this.generationEnvironmentField = value;
			}
		}
		
		public global::System.CodeDom.Compiler.CompilerErrorCollection Errors
		{
			get
			{
				if ((this.errorsField == null))
				{
					this.errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
				}
				return this.errorsField;
			}
		}
		
		private global::System.Collections.Generic.List<int> indentLengths
		{
			get
			{
				if ((this.indentLengthsField == null))
				{
					this.indentLengthsField = new global::System.Collections.Generic.List<int>();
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
		
		public virtual global::System.Collections.Generic.IDictionary<string, object> Session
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
			if (((this.GenerationEnvironment.Length == 0) 
						|| this.endsWithNewline))
			{
				this.GenerationEnvironment.Append(this.currentIndentField);
				this.endsWithNewline = false;
			}
			if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
			{
				this.endsWithNewline = true;
			}
			if ((this.currentIndentField.Length == 0))
			{
				this.GenerationEnvironment.Append(textToAppend);
				return;
			}
			textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndentField));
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
			string val = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args);
			this.Write(val);
		}
		
		public void WriteLine(string format, params object[] args)
		{
			string val = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args);
			this.WriteLine(val);
		}
		
		public void Error(string message)
		{
			global::System.CodeDom.Compiler.CompilerError val = new global::System.CodeDom.Compiler.CompilerError();
			val.ErrorText = message;
			this.Errors.Add(val);
		}
		
		public void Warning(string message)
		{
			global::System.CodeDom.Compiler.CompilerError val = new global::System.CodeDom.Compiler.CompilerError();
			val.ErrorText = message;
			val.IsWarning = true;
			this.Errors.Add(val);
		}
		
		public void PushIndent(string value)
		{
			if ((value == null))
			{
				throw new global::System.ArgumentNullException(@"value");
			}
			this.currentIndentField = (this.currentIndentField + value);
			this.indentLengths.Add(value.Length);
		}
		
		public string PopIndent()
		{
			string result = "";
			if ((this.indentLengths.Count > 0))
			{
				int idx = this.indentLengths[(this.indentLengths.Count - 1)];
				this.indentLengths.RemoveAt((this.indentLengths.Count - 1));
				if ((idx > 0))
				{
					result = this.currentIndentField.Substring((this.currentIndentField.Length - idx));
					this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - idx));
				}
			}
			return result;
		}
		
		public void ClearIndent()
		{
			this.indentLengths.Clear();
			this.currentIndentField = "";
		}
		
		public global::SympholightCore.Templates.DiskSpaceTemplateBase.ToStringInstanceHelper ToStringHelper
		{
			get
			{
				return this.toStringHelperField;
			}
		}
		
		public class ToStringInstanceHelper
		{
			private global::System.IFormatProvider formatProviderField = global::System.Globalization.CultureInfo.InvariantCulture;
			
			public global::System.IFormatProvider FormatProvider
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
			
			public string ToStringWithCulture(object value)
			{
				if ((value == null))
				{
					throw new global::System.ArgumentNullException(@"value");
				}
				global::System.Reflection.MethodInfo method = value.GetType().GetMethod("ToString", new global::System.Type[] {
							typeof(global::System.IFormatProvider)});
				if ((method == null))
				{
					return value.ToString();
				}
				else
				{
					return ((string)(method.Invoke(value, new object[] {
								this.formatProviderField})));
				}
			}
		}
	}
}
namespace SympholightCore.Templates
{
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class ConnectedDevicesTemplate : ConnectedDevicesTemplateBase
	{
		private readonly bool autoRefresh;
		
		public readonly global::System.Collections.Generic.List<global::SympholightCore.Templates.ConnectedDevicesTemplate.DeviceRow> Devices = new global::System.Collections.Generic.List<global::SympholightCore.Templates.ConnectedDevicesTemplate.DeviceRow>();

		private bool isEvenRow = true;
		
		public ConnectedDevicesTemplate(bool autoRefresh)
		{
			this.autoRefresh = autoRefresh;
		}
		
		public virtual string TransformText()
		{
			this.Write("<div id=\"connectedDevicesList\" class=\"sh_tablebox_container sh_info_information_devices\">\r\n");
			if (this.AutoRefresh)
			{
				this.Write("	<script type=\"text/javascript\">\r\n		autorefreshDeviceList();\r\n	</script>\r\n");
			}
			this.Write("	<table class=\"sh_tablebox sh_information_tablebox\">\r\n		<thead>\r\n			<tr>\r\n");
			foreach (global::SympholightCore.Templates.ConnectedDevicesTemplate.DeviceRow device in this.Devices)
			{
				this.Write("				<tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\">\r\n					<th class=\"sh_table_head_");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.StatusColor));
				this.Write("\">&nbsp;</th>\r\n					<td class=\"sh_item_device_name\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.Name));
				this.Write("<span class=\"sh_device_version\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.Version));
				this.Write("</span></td>\r\n					<td class=\"sh_item_device_type\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.DeviceType));
				this.Write("</td>\r\n");
				if ((device.Temperatures != null))
				{
					this.Write("					<td");
					if (device.TemperatureRangeError)
					{
						this.Write(" style=\"color:red\"");
					}
					else
					{
						this.Write(" style=\"color:#666666;\"");
					}
					this.Write(">");
					this.Write(this.ToStringHelper.ToStringWithCulture(device.Temperatures));
					this.Write("</td>\r\n");
				}
				this.Write("					<td class=\"sh_item_device_ip\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.Ip));
				this.Write(":");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.Port));
				this.Write("</td>\r\n					<td class=\"sh_item_device_description\" title=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.Ip));
				this.Write("\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.ShowName));
				this.Write("</td>\r\n					<td class=\"sh_item_device_history\">");
				this.Write(this.ToStringHelper.ToStringWithCulture(device.SaveDate));
				this.Write("</td>\r\n				</tr>\r\n");
			}
			this.Write("		</tbody>\r\n	</table>\r\n</div>");
			return this.GenerationEnvironment.ToString();
		}
		
		public bool AutoRefresh
		{
			get
			{
				return this.autoRefresh;
			}
		}
		
		public string NextRowClass()
		{
			string evenRowClass = this.isEvenRow ? "even" : "odd";
			this.isEvenRow = !this.isEvenRow;
			return evenRowClass;
		}
		
		internal sealed class DeviceRow
		{
			private readonly string name;
			
			private readonly string version;
			
			private readonly string deviceType;
			
			private readonly string ip;
			
			private readonly string port;
			
			private readonly string temperatures;
			
			private readonly bool temperatureRangeError;
			
			private readonly string showName;
			
			private readonly string saveDate;
			
			private readonly string statusColor;
			
			public DeviceRow(string name, string version, string deviceType, string ip, string port, string temperatures, bool temperatureRangeError, string showName, string saveDate, string statusColor)
			{
				this.name = name.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
				this.version = global::System.Net.WebUtility.HtmlEncode(version);
				this.deviceType = global::System.Net.WebUtility.HtmlEncode(deviceType);
				this.ip = global::System.Net.WebUtility.HtmlEncode(ip);
				this.port = global::System.Net.WebUtility.HtmlEncode(port);
				this.temperatures = temperatures;
				this.temperatureRangeError = temperatureRangeError;
				this.showName = showName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
				this.saveDate = saveDate;
				this.statusColor = statusColor;
			}
			
			public string Name
			{
				get
				{
					return this.name;
				}
			}
			
			public string Version
			{
				get
				{
					return this.version;
				}
			}
			
			public string DeviceType
			{
				get
				{
					return this.deviceType;
				}
			}
			
			public string Ip
			{
				get
				{
					return this.ip;
				}
			}
			
			public string Port
			{
				get
				{
					return this.port;
				}
			}
			
			public string Temperatures
			{
				get
				{
					return this.temperatures;
				}
			}
			
			public bool TemperatureRangeError
			{
				get
				{
					return this.temperatureRangeError;
				}
			}
			
			public string ShowName
			{
				get
				{
					return this.showName;
				}
			}
			
			public string SaveDate
			{
				get
				{
					return this.saveDate;
				}
			}
			
			public string StatusColor
			{
				get
				{
					return this.statusColor;
				}
			}
		}
	}
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class ConnectedDevicesTemplateBase
	{
		private global::System.Text.StringBuilder generationEnvironmentField;
		
		private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;
		
		private global::System.Collections.Generic.List<int> indentLengthsField;
		
		private string currentIndentField = "";
		
		private bool endsWithNewline;
		
		private global::System.Collections.Generic.IDictionary<string, object> sessionField;
		
		private global::SympholightCore.Templates.ConnectedDevicesTemplateBase.ToStringInstanceHelper toStringHelperField = new global::SympholightCore.Templates.ConnectedDevicesTemplateBase.ToStringInstanceHelper();
		
		protected global::System.Text.StringBuilder GenerationEnvironment
		{
			get
			{
				if ((this.generationEnvironmentField == null))
				{
					this.generationEnvironmentField = new global::System.Text.StringBuilder();
				}
				return this.generationEnvironmentField;
			}
			set
			{
				this.generationEnvironmentField = value;
			}
		}
		
		public global::System.CodeDom.Compiler.CompilerErrorCollection Errors
		{
			get
			{
				if ((this.errorsField == null))
				{
					this.errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
				}
				return this.errorsField;
			}
		}
		
		private global::System.Collections.Generic.List<int> indentLengths
		{
			get
			{
				if ((this.indentLengthsField == null))
				{
					this.indentLengthsField = new global::System.Collections.Generic.List<int>();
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
		
		public virtual global::System.Collections.Generic.IDictionary<string, object> Session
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
			if (((this.GenerationEnvironment.Length == 0) 
						|| this.endsWithNewline))
			{
				this.GenerationEnvironment.Append(this.currentIndentField);
				this.endsWithNewline = false;
			}
			if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
			{
				this.endsWithNewline = true;
			}
			if ((this.currentIndentField.Length == 0))
			{
				this.GenerationEnvironment.Append(textToAppend);
				return;
			}
			textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndentField));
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
			string val = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args);
			this.Write(val);
		}
		
		public void WriteLine(string format, params object[] args)
		{
			string val = string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args);
			this.WriteLine(val);
		}
		
		public void Error(string message)
		{
			global::System.CodeDom.Compiler.CompilerError val = new global::System.CodeDom.Compiler.CompilerError();
			val.ErrorText = message;
			this.Errors.Add(val);
		}
		
		public void Warning(string message)
		{
			global::System.CodeDom.Compiler.CompilerError val = new global::System.CodeDom.Compiler.CompilerError();
			val.ErrorText = message;
			val.IsWarning = true;
			this.Errors.Add(val);
		}
		
		public void PushIndent(string value)
		{
			if ((value == null))
			{
				throw new global::System.ArgumentNullException(@"value");
			}
			this.currentIndentField = (this.currentIndentField + value);
			this.indentLengths.Add(value.Length);
		}
		
		public string PopIndent()
		{
			string result = "";
			if ((this.indentLengths.Count > 0))
			{
				int idx = this.indentLengths[(this.indentLengths.Count - 1)];
				this.indentLengths.RemoveAt((this.indentLengths.Count - 1));
				if ((idx > 0))
				{
					result = this.currentIndentField.Substring((this.currentIndentField.Length - idx));
					this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - idx));
				}
			}
			return result;
		}
		
		public void ClearIndent()
		{
			this.indentLengths.Clear();
			this.currentIndentField = "";
		}
		
		public global::SympholightCore.Templates.ConnectedDevicesTemplateBase.ToStringInstanceHelper ToStringHelper
		{
			get
			{
				return this.toStringHelperField;
			}
		}
		
		public class ToStringInstanceHelper
		{
			private global::System.IFormatProvider formatProviderField = global::System.Globalization.CultureInfo.InvariantCulture;
			
			public global::System.IFormatProvider FormatProvider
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
			
			public string ToStringWithCulture(object value)
			{
				if ((value == null))
				{
					throw new global::System.ArgumentNullException(@"value");
				}
				global::System.Reflection.MethodInfo method = value.GetType().GetMethod("ToString", new global::System.Type[] {
							typeof(global::System.IFormatProvider)});
				if ((method == null))
				{
					return value.ToString();
				}
				else
				{
					return ((string)(method.Invoke(value, new object[] {
								this.formatProviderField})));
				}
			}
		}
	}
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class DeviceInformationTemplate : DeviceInformationTemplateBase
	{
		private readonly string deviceName;
		
		private readonly string model;
		
		private readonly string version;
		
		private readonly string licenseLevel;
		
		private readonly string isMuted;
		
		private readonly string engineStatus;
		
		private readonly string uptime;
		
		private readonly string deviceTime;
		
		private readonly string deviceDutyTime;
		
		private readonly string powerCycles;
		
		private readonly string coreTemperature;
		
		private readonly bool coreTemperatureError;
		
		private readonly string chassisTemperature;
		
		private readonly bool chassisTemperatureError;
		
		private readonly string devicesCount;
		
		private readonly string cpuLoad;
		
		private readonly string memoryUsage;
		
		private readonly string lateDatagrams;
		
		private readonly string failureMessage;
		
		private readonly string backupStatus;
		
		private readonly string dataCollectionStatus;
		
		private readonly string dataTargetStatus;
		
		private bool isEvenRow = true;
		
		public DeviceInformationTemplate(string deviceName, string model, string version, string licenseLevel, bool isMuted, string engineStatus, string uptime, string deviceTime, string deviceDutyTime, string powerCycles, string coreTemperature, bool coreTemperatureError, string chassisTemperature, bool chassisTemperatureError, string devicesCount, string cpuLoad, string memoryUsage, string lateDatagrams, string backupStatus, string dataCollectionStatus, string dataTargetStatus, string failureMessage = null)
		{
			this.deviceName = deviceName.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
			this.model = global::System.Net.WebUtility.HtmlEncode(model);
			this.version = global::System.Net.WebUtility.HtmlEncode(version);
			this.licenseLevel = licenseLevel;
			this.isMuted = isMuted.ToString();
			this.engineStatus = engineStatus;
			this.uptime = uptime;
			this.deviceTime = deviceTime;
			this.deviceDutyTime = deviceDutyTime;
			this.powerCycles = powerCycles;
			this.coreTemperature = coreTemperature;
			this.coreTemperatureError = coreTemperatureError;
			this.chassisTemperature = chassisTemperature;
			this.chassisTemperatureError = chassisTemperatureError;
			this.devicesCount = devicesCount;
			this.cpuLoad = cpuLoad;
			this.memoryUsage = memoryUsage;
			this.lateDatagrams = lateDatagrams;
			this.failureMessage = failureMessage;
			this.backupStatus = backupStatus;
			this.dataCollectionStatus = dataCollectionStatus;
			this.dataTargetStatus = dataTargetStatus;
		}
		
		public virtual string TransformText()
		{
			if (!string.IsNullOrEmpty(this.FailureMessage))
			{
				this.Write("<div class=\"sh_failure\">\r\n");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
				this.Write("</div>\r\n");
			}
			this.Write("        <table class=\"sh_tablebox device-information\">\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_name\">\r\n                <th>Název</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceName));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_model\">\r\n                <th>Model</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Model));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_version\">\r\n                <th>Verze</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Version));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_license_level\">\r\n                <th>Licence</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.LicenseLevel));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_muted\">\r\n                <th>Ztlumen</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.IsMuted));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_engine\">\r\n                <th>Enginge</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.EngineStatus));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_uptime\">\r\n                <th>Doba provozu</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Uptime));
			this.Write("</td>\r\n            </tr>\r\n");
			if (!string.IsNullOrEmpty(this.DeviceTime))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_device_time\">\r\n                <th>Jádro</th>\r\n                <td>");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceTime));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("\r\n");
			if (!string.IsNullOrEmpty(this.DeviceDutyTime))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_device_duty_time\">\r\n                <th>Historie</th>\r\n                <td>");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceDutyTime));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("\r\n");
			if (!string.IsNullOrEmpty(this.PowerCycles))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_device_power_cycles\">\r\n                <th>Konektivita</th>\r\n                <td>");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.PowerCycles));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("\r\n");
			if (!string.IsNullOrEmpty(this.CoreTemperature))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_core_temperature\">\r\n                <th>Core temperature [°C]</th>\r\n                <td");
				if (this.CoreTemperatureError)
				{
					this.Write(" style=\"color:red;\"");
				}
				this.Write(">");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.CoreTemperature));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("\r\n");
			if (!string.IsNullOrEmpty(this.ChassisTemperature))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_chassis_temperature\">\r\n                <th>Chassis temperature [°C]</th>\r\n                <td");
				if (this.ChassisTemperatureError)
				{
					this.Write(" style=\"color:red;\"");
				}
				this.Write(">");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.ChassisTemperature));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("\r\n");
			if (!string.IsNullOrEmpty(this.CpuLoad))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_cpu_load\">\r\n                <th>CPU load</th>\r\n                <td>");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.CpuLoad));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("\r\n");
			if (!string.IsNullOrEmpty(this.MemoryUsage))
			{
				this.Write("            <tr class=\"");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
				this.Write("\" id=\"sh_memory_usage\">\r\n                <th>Memory usage</th>\r\n                <td>");
				this.Write(this.ToStringHelper.ToStringWithCulture(this.MemoryUsage));
				this.Write("</td>\r\n            </tr>\r\n");
			}
			this.Write("            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_devices_count\">\r\n                <th>Počet zařízení</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.DevicesCount));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_late_datagrams\">\r\n                <th>Late datagrams</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.LateDatagrams));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_datagram_backup\">\r\n                <th>Zálohování</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.BackupStatus));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_data_collection_status\">\r\n                <th>Sběr dat</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.DataCollectionStatus));
			this.Write("</td>\r\n            </tr>\r\n            <tr class=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
			this.Write("\" id=\"sh_device_data_target_status\">\r\n                <th>Cíl dat</th>\r\n                <td>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.DataTargetStatus));
			this.Write("</td>\r\n            </tr>\r\n        </table>");
			return this.GenerationEnvironment.ToString();
		}
		
		public string DeviceName
		{
			get
			{
				return this.deviceName;
			}
		}
		
		public string Model
		{
			get
			{
				return this.model;
			}
		}
		
		public string Version
		{
			get
			{
				return this.version;
			}
		}
		
		public string LicenseLevel
		{
			get
			{
				return this.licenseLevel;
			}
		}
		
		public string IsMuted
		{
			get
			{
				return this.isMuted;
			}
		}
		
		public string EngineStatus
		{
			get
			{
				return this.engineStatus;
			}
		}
		
		public string Uptime
		{
			get
			{
				return this.uptime;
			}
		}
		
		public string DeviceTime
		{
			get
			{
				return this.deviceTime;
			}
		}
		
		public string DeviceDutyTime
		{
			get
			{
				return this.deviceDutyTime;
			}
		}
		
		public string PowerCycles
		{
			get
			{
				return this.powerCycles;
			}
		}
		
		public string CoreTemperature
		{
			get
			{
				return this.coreTemperature;
			}
		}
		
		public bool CoreTemperatureError
		{
			get
			{
				return this.coreTemperatureError;
			}
		}
		
		public string ChassisTemperature
		{
			get
			{
				return this.chassisTemperature;
			}
		}
		
		public bool ChassisTemperatureError
		{
			get
			{
				return this.chassisTemperatureError;
			}
		}
		
		public string DevicesCount
		{
			get
			{
				return this.devicesCount;
			}
		}
		
		public string CpuLoad
		{
			get
			{
				return this.cpuLoad;
			}
		}
		
		public string MemoryUsage
		{
			get
			{
				return this.memoryUsage;
			}
		}
		
		public string LateDatagrams
		{
			get
			{
				return this.lateDatagrams;
			}
		}
		
		public string FailureMessage
		{
			get
			{
				return this.failureMessage;
			}
		}
		
		public string BackupStatus
		{
			get
			{
				return this.backupStatus;
			}
		}
		
		public string DataCollectionStatus
		{
			get
			{
				return this.dataCollectionStatus;
			}
		}
		
		public string DataTargetStatus
		{
			get
			{
				return this.dataTargetStatus;
			}
		}
		
		public string NextRowClass()
		{
			string evenRowClass = this.isEvenRow ? "even" : "odd";
			this.isEvenRow = !this.isEvenRow;
			return evenRowClass;
		}
	}
}
