namespace SympholightCore.Templates
{
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class ThirdPartyLicensesTemplate : ThirdPartyLicensesTemplateBase
	{
		
		private static readonly string assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		
		/// <summary>
		/// Computed once by GetCopyright when the type is initialized.
		/// </summary>
		private static readonly string copyrightText = GetCopyright();
		
		public readonly string DocumentPath;
		
		public readonly string Title = "3rd-Party Licenses - Sympholight® Media Center v" + assemblyVersion;
		
		public readonly string Copyright = copyrightText;
		
		/// <summary>
		/// Public and mutable so callers can set it before rendering. LicenseText, Heading and
		/// Language must not be null then, because ToStringWithCulture throws on null.
		/// </summary>
		public string LicenseText;

		public string Heading;

		public string Language;
		
		public ThirdPartyLicensesTemplate(Torverex.Contracts.Internal.IPlatformFeatures platformFeatures)
		{
			// A null platformFeatures throws NullReferenceException here. A null path is allowed
			// and handled during rendering.
			this.DocumentPath = platformFeatures.ThirdPartyLicensesDocumentPath;
			this.LicenseText = string.Empty;
			this.Heading = string.Empty;
			this.Language = "en";
		}
		
		public virtual string TransformText()
		{
			// Language becomes the html lang attribute and defaults to "en".
			this.Write("<!doctype html>\r\n<html lang=\"");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Language));
			this.Write("\">\r\n\r\n<head>\r\n\t<meta charset=\"utf-8\">\r\n\t<meta name=\"viewport\" content=\"width=device-width, initial-scale=1, shrink-to-fit=no\">\r\n\t<title>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Title));
			// The page's dl script creates a temporary anchor with a download attribute, clicks it
			// and removes it, so the browser saves the target rather than navigating to it.
			this.Write("</title>\r\n\t<style>\r\n        body {\r\n\t\t\t-webkit-font-smoothing: antialiased;\r\n\t\t\t-moz-osx-font-smoothing: grayscale;\r\n\t\t\tfont-family: Verdana, sans-serif;\r\n\t\t\tbackground-color: #444444;\r\n\t\t}\r\n\r\n\t\tpre {\r\n\t\t\twhite-space: pre-wrap;\r\n\t\t\tleft: 2em;\r\n\t\t\tline-height: 120%;\r\n\t\t\tmargin-top: 0.1em;\r\n\t\t\tmargin-left: 2em;\r\n\t\t\tmargin-bottom: 3em;\r\n\t\t}\r\n\r\n\t\th1 {\r\n\t\t\ttext-align: center;\r\n\t\t}\r\n\r\n\t\timg.sympholight {\r\n\t\t\tdisplay: block;\r\n\t\t\tmargin-left: auto;\r\n\t\t\tmargin-right: auto;\r\n\t\t}\r\n\r\n\t\ta {\r\n\t\t\tcolor: #CA501F;\r\n\t\t}\r\n\r\n\t\ta.button {\r\n\t\t\tbackground-color: #CA501F;\r\n            border: none;\r\n            color: white;\r\n            position: relative;\r\n            left: -34em;\r\n            padding: 10px 32px;\r\n            text-align: center;\r\n            text-decoration: none;\r\n            display: inline-block;\r\n            font-size: 16px;\r\n            border-radius: 8px;\r\n\t\t}\r\n\r\n\t\t#c {\r\n\t\t\tbackground-color: ghostwhite;\r\n\t\t\tpadding: 1em 2em 0em 2em;\r\n\t\t\tmargin: 4em 4em 4em 4em;\r\n\t\t}\r\n    </style>\r\n    <script>\r\n        function dl(fn) {\r\n            var djv_id1 = document.createElement(\"a\");\r\n            djv_id1.href = fn;\r\n            djv_id1.download = \"\";\r\n            document.body.appendChild(djv_id1);\r\n            djv_id1.click();\r\n            document.body.removeChild(djv_id1);\r\n        }\r\n    </script>\r\n</head>\r\n\r\n<body>\r\n  <div id=\"c\">\r\n\t<img class=\"sympholight\" src=\"data:image/png;base64, iVBORw0KGgoAAAANSUhEUgAAAcgAAABQCAMAAACK9bXUAAAAD1BMVEVBnOIAoP8YuWEkwHErxIIzRBfwAAAAAXRSTlMAQObYZgAACNxJREFUeNrtXeu6rCoM1P7/W5+bHwZoQbCzzgef9nYtkZEALbxl0VL3C55ukGzJli1Zln8gq/oehb9XZ/5CFd38cHkbhGxQ8WtHVo9KzyN/donOdCAbRPzSkdWjzDLQma5aInb/tu8f10EXFwsst59oT+iKKGWkUXnN3pcrq3yKTG61z4MYnSpDDyE86KQBUPZM6sON3SDC/YNfilBE5EbCQtLGiAF34oxKh0t6Y704Sj+07UPSFyuaYpaaoPaNk7nDxcY91IlmUUAIuGuls7radbSOSMSUTnB8gpIpJNCxv2TSkGAOrOqvMCEgFRG5UXXjsH8AE1PmZA0NduwvQ1/WydcYjYCaIC8y3hTUTLKqE+XwBNZA0kWklMEdfRHocJAt6S/Q6kwEICnDKYKVRVQzKXQCo11pIK4Jz3RspFBepPw6AN/M3RB6nLXyEtlrbeg5ZB1RO4cne7cZgGRIP6BfDGpruRXwrsCS782eyKoJcMQdKS5w2whj+afo02wIQLehIZczrQa8Pqnun8uizSS4Uz1DhItNP7go4yqjDtQJdT8NQTIlAxyJmt5xM6CD3N2Ts6lhXCjO5MgLJnWHHh2sEuoXpvTD6KcuCCaXsbg6oRpOzmdFZLgYWX06WCXUc2SA6dRR/WH0zxAE4wKxEesP5m0CdLC4OqEenvzPmsgpY2gEOgOrD9dtAHSAuDqhPp/8z5rICWL9wHrDxdtgLQg2mW/xt+8zxpIcLN+aL3hou3jp/Qt4vd7/zEQaQH0WPzO+9uubSPcPN6bb1hou3jo92GXx2B9+j4dLP9NWD4x4z8A0gLI7fhd9o0H79FvG+/mmy7dRQvbB70tPpzCGYS0APps+C7zxmP36LeNdxZRl+7iqQ8F7AT+hsMJhJQA+mT4LvvGg/fot413FlGX7uKpDwX8CdwJhJQA+mT4LvvGg/fot413FlGXrvVZPCWE/EHcCYSkAPpk0C77anyhW/TLxrv5pku3UD7qQ+Ae/UZwJxBSAuiT4Yvsm/ZfN9EfGu/mmy7dwYejPqRuMG8EdwIhJYA+Gb7Ivmn/dRP9ofFuvunSXbSwfdDb4sMpnEFIC6DPhu+ybzx4j37beGcRdekunvpQwE7gbzicQEgJoE+G77JvPHiPftt4ZxF16S6e+lDAT+BOIKQE0CfDF9k37b9uoj803s03XbqLDkZ9SN3I3wjuBEJKAH0yfJF90/7rJvpD4918i/vrQ8Yf1I38jeBOIKQE0CfDF9k37b9uoj803s83XbqNFrZ2eTvWhzwdbBe8XwjuBEJKAH0yfJF90/7rJvpD4918i+XXh9Qtxo3gTiCkBNAnwxfZN+2/bqI/NN7NN126iBa2Dnpb4jAcTiCkBNAnwxfZN+2/bqI/NN7NN126iBa2jnlb+i8QTiCkBNAnwxfZN+2/bqI/NN7NN126i+6o+pC68bwR3AmElAD6ZPgi+6b9103054+Fmy7dQAerD6l7/RvBnUBICaBPhi+yb9p/3UR/aLybb7p0Cx2sPqRu9W8EdwIhJYA+Gb7Ivmn/dRP9ofFuvunSXXQw6kPqRv9GcCcQUgLok+GL7Jv2XzfRHxrv5psu3UIHqw+pe/0bwZ1ASAmgT4Yvsm/af91Ef2i8m2+6dJDe8hf3gjuBkBJAnwxfZN+0/7qJ/tB4N9906S461KIO6jD5SXAnEFIC6JPhi+yb9l830R8a7+abLl1BWQU64j4k7sFvBHcCISWAPhm+yL5p/3UT/aHxbr7p0tk6+XBER1gI7gRCSgC9Mh4gvIlae4WIz4dPvLEWevEG/bbxXMpn0q/Z5XMLHDQIwL5oh3M4wpNl5iUiPh9e8cZa6MUb9NvGcymfSb9ml88tcNLhAAKsL9vhFI7wZJl5iYjPh1e8sRZ68Qb9tvFcymfSr9nlcwuAW/RLxut2OIUjPJvOvkTE58MrH1jTvXiDfut4LuUz6dfs8rkFTmT8UqDvhFs4wpNl5iUiPh9e8cCa7sUb9FvHcymfSb9ml88tcGLj2eX3K0SIM/mcsfxCJkg6k8pn0n+ZT3YVrP7ufgGoB8h0Rct/iQAAAABJRU5ErkJggg==\" width=250 height=80 />\r\n\t<h1>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Heading));
			this.Write("</h1>\r\n    <p><a class=\"button\"");
            // The download attribute and click handler are added only for a non-empty path;
            // otherwise the button is a plain link.
            if(!string.IsNullOrEmpty(this.DocumentPath))
            {
            this.Write("\r\n          download=\"\"\r\n          onclick=\"dl(this.href);return false\"");
            }
            this.Write("\r\n          href=\"");
            // The href is written in every case. A null path becomes an empty string so
            // ToStringWithCulture does not throw.
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DocumentPath ?? string.Empty));
            this.Write("\">Download DJV document as PDF</a></p>\r\n\t<a name=\"top_of_page\"></a><pre><code>");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.Copyright));
			this.Write("\r\n");
			this.Write(this.ToStringHelper.ToStringWithCulture(this.LicenseText));
			this.Write("</code></pre>\r\n  </div>\r\n</body>\r\n</html>\r\n");
			return this.GenerationEnvironment.ToString();
		}

		/// <summary>
		/// Scans the executing assembly's own attributes, without inherited ones, and returns the
		/// first AssemblyCopyrightAttribute's text. If none is found, a fixed fallback notice is
		/// returned.
		/// </summary>
		private static string GetCopyright()
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			object[] attributes = assembly.GetCustomAttributes(false);
			foreach (object att in attributes)
			{
				var cpAttrib = att as System.Reflection.AssemblyCopyrightAttribute;
				if (null != cpAttrib)
				{
				    return cpAttrib.Copyright;
				}
			}
			return "Copyright © 2021 Contoso Ltd. All Rights Reserved.";
		}
	}
}
