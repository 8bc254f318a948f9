/*
 * Carries one rendered page: its title, HTML body, optional popup HTML, HTTP status and an action
 * to run after sending, all fixed at construction. Menu.Handle builds one from its modules' pages,
 * and ContentManager copies HtmlCode, the status and PostSendAction into the layout, running the
 * action only after SendAndClose.
 */
namespace A {
	using System.Net;

	// A possible result of a request handler.
	internal class PageResult : MenuResult {
		private readonly string title;
		private readonly string htmlCode;
		private readonly string popupHtmlCode;
		private readonly HttpStatusCode httpResponseCode;

		// Code that is executed when the page has been sent to the client.
		private readonly System.Action postSendAction;

		public PageResult(string title, string htmlCode, HttpStatusCode httpResponseCode = HttpStatusCode.OK, System.Action postSendAction = null) {
			this.title = title;
			this.htmlCode = htmlCode;
			// The popup is set to empty here, not null, so IsNullOrEmpty checks treat it as having
			// no popup.
			popupHtmlCode = string.Empty;
			this.httpResponseCode = httpResponseCode;
			this.postSendAction = postSendAction;
		}

		public PageResult(string title, string htmlCode, string popup, HttpStatusCode httpResponseCode = HttpStatusCode.OK, System.Action postSendAction = null) {
			this.title = title;
			this.htmlCode = htmlCode;
			// The popup may be null; Menu.Handle passes null when no module page supplied one.
			popupHtmlCode = popup;
			this.httpResponseCode = httpResponseCode;
			this.postSendAction = postSendAction;
		}

		public string Title {
			get { return title; }
		}

		public string HtmlCode {
			get { return htmlCode; }
		}

		public string PopupHtmlCode {
			get { return popupHtmlCode; }
		}

		public HttpStatusCode HttpResponseCode {
			get { return httpResponseCode; }
		}

		public System.Action PostSendAction {
			get { return postSendAction; }
		}
	}
}
