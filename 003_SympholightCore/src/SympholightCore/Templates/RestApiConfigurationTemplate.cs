/*
 * Renders an HTML fragment that guides a change to the REST API settings. It writes optional
 * failure and success banners, a list of bold links to the documentation for each setting, and
 * closing text on storing the changed configuration. The constructor captures all settings as
 * read-only values. TransformText writes through the inherited buffer and adds the HTTPS and
 * certificate rows only when RestApiOverTlsAvailable is true. NextRowStyle alternates a whitespace
 * prefix through rowToggle across the rows of a render. Both the toggle and the buffer carry over
 * into any later call on the same instance.
 */
namespace SympholightCore.Templates
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class RestApiConfigurationTemplate : RestApiConfigurationTemplateBase
	{
		
		private readonly bool enableRestHttp;
		
		private readonly bool enableRestHttps;
		
		private readonly bool restApiOverTlsAvailable;
		
		private readonly bool useOwnSslCertificate;
		
		private readonly string sslCertificateFilename;
		
		private readonly string sslCertificatePassword;

		private readonly string failureMessage;

		private readonly string successMessage;

		/// <summary>
		/// Starts true, and NextRowStyle reads it before flipping, so the first row gets the long
		/// whitespace string.
		/// </summary>
		private bool rowToggle = true;
		
		/// <summary>
		/// The message parameters default to null, which suppresses their banners.
		/// </summary>
		public RestApiConfigurationTemplate(bool enableRestHttp, bool enableRestHttps, bool restApiOverTlsAvailable, bool useOwnSslCertificate, string sslCertificateFilename, string sslCertificatePassword, string failureMessage = null, string successMessage = null)
		{
			this.enableRestHttp = enableRestHttp;
			this.enableRestHttps = enableRestHttps;
			this.restApiOverTlsAvailable = restApiOverTlsAvailable;
			this.useOwnSslCertificate = useOwnSslCertificate;
			this.sslCertificateFilename = sslCertificateFilename;
			this.sslCertificatePassword = sslCertificatePassword;
			this.failureMessage = failureMessage;
			this.successMessage = successMessage;
		}
		
		public virtual string TransformText()
		{
			// Null and empty messages both skip their banner, while the line break between the
			// banners is written either way.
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
			this.Write("<ul>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b>");
			// When the flag is true, a short fixed marker string is written before the link. When
			// it is false the empty string is written, which Write ignores.
			this.Write(this.ToStringHelper.ToStringWithCulture((this.EnableRestHttp ? "et" : "")));
			this.Write("<a href=\"/api/v4/doc#tag/system-settings/paths/~1api~1v4~1system~1configuration~1apiexpose/put\">EnableRestHttp</a></b> = ");
			// With TLS available, NextRowStyle runs five times in one render, giving long, short,
			// long, short, long prefixes. Without TLS only the first call happens.
			if (this.RestApiOverTlsAvailable) {
			this.Write("<li>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b>");
			this.Write(this.ToStringHelper.ToStringWithCulture((this.EnableRestHttps ? "et" : "")));
			this.Write("<a href=\"/api/v4/doc#tag/system-settings/paths/~1api~1v4~1system~1configuration~1apiexpose/put\">EnableRestHttps</a></b> = ");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b>");
			this.Write(this.ToStringHelper.ToStringWithCulture((this.UseOwnSslCertificate ? "et" : "")));
			this.Write("<a href=\"/api/v4/doc#tag/system-settings/paths/~1api~1v4~1system~1configuration~1ssl-certificate~1own-certificate/put\">UseOwnSslCertificate</a></b> = ");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b><a href=\"/api/v4/doc#tag/system-settings/paths/~1api~1v4~1system~1configuration~1ssl-certificate~1own-certificate/patch\">");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
			this.Write("<b><a href=\"/api/v4/doc#tag/system-settings/paths/~1api~1v4~1system~1configuration~1ssl-certificate~1apply/post\">MATCHING SslCertificateFilename</a></b>\r\n</a></b>");
			}
			// Written in every case, after the optional TLS rows, and followed by returning the
			// whole buffer.
			this.Write("\r\n<b><a href=\"/api/v4/doc/tag/system-settings/paths/~1api~1v4~1system~1configuration~1configurations/post\">Transmit Changes (without Reset)</a></b>\r\n<p>The changed configuration is stored using the <code>/api/v4/system/configuration/configurations</code> (<code>POST</code>) method next. Note that stored configurations are only stored persistently in <code>non-volatile</code> memory and that API-only transmissions (<code>\"EnableApi\":true</code>) are never written to volatile memory. - Hence the <code>\"EnableNonVolatileStore\":true</code>.</p>\r\n");
			return this.GenerationEnvironment.ToString();
		}
		
		public bool EnableRestHttp
		{
			get
			{
				return this.enableRestHttp;
			}
		}
		public bool EnableRestHttps
		{
			get
			{
				return this.enableRestHttps;
			}
		}
		public bool RestApiOverTlsAvailable
		{
			get
			{
				return this.restApiOverTlsAvailable;
			}
		}
		public bool UseOwnSslCertificate
		{
			get
			{
				return this.useOwnSslCertificate;
			}
		}
		public string SslCertificateFilename
		{
			get
			{
				return this.sslCertificateFilename;
			}
		}
		public string SslCertificatePassword
		{
			get
			{
				return this.sslCertificatePassword;
			}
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
	    /// Returns the string for the current state and then flips, so successive calls alternate,
	    /// starting with the long string.
	    /// </summary>
	    public string NextRowStyle()
	    {
	        string str = this.rowToggle ? "  												" : "        ";
	        this.rowToggle = !this.rowToggle;
	        return str;
	    }
	}
}
