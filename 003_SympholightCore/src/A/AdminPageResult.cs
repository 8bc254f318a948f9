/*
 * Immutable result holding one rendered admin section: a title, an HTML body, optional popup HTML,
 * the HTTP status to send and an optional action to run after sending. VLK merges several of these
 * into one page, and WLK copies the body, status and action onto the response.
 */
namespace A
{
    using System;
    using System.Net;

    internal class AdminPageResult : AdminModuleResult
    {
        private readonly string title;

        private readonly string htmlCode;

        private readonly string popupHtmlCode;

        private readonly HttpStatusCode httpResponseCode;

        private readonly Action postSendAction;

        public AdminPageResult(string title, string htmlCode, HttpStatusCode httpResponseCode = HttpStatusCode.OK, Action postSendAction = null)
        {
            this.title = title;
            this.htmlCode = htmlCode;
            // Popup defaults to empty rather than null, so VLK's string.IsNullOrEmpty check treats
            // it as absent.
            this.popupHtmlCode = string.Empty;
            this.httpResponseCode = httpResponseCode;
            this.postSendAction = postSendAction;
        }

        public AdminPageResult(string title, string htmlCode, string popupHtmlCode, HttpStatusCode httpResponseCode = HttpStatusCode.OK, Action postSendAction = null)
        {
            this.title = title;
            this.htmlCode = htmlCode;
            this.popupHtmlCode = popupHtmlCode;
            this.httpResponseCode = httpResponseCode;
            this.postSendAction = postSendAction;
        }

        public string Title => this.title;

        public string HtmlCode => this.htmlCode;

        public string PopupHtmlCode => this.popupHtmlCode;

        public HttpStatusCode HttpResponseCode => this.httpResponseCode;

        public Action PostSendAction => this.postSendAction;
    }
}
