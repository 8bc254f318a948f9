/*
 * Carries the result of resolving a UI request. UiPage.Resolve builds HtmlUiPage values from
 * module output, and PatternUserInterfaceModule reads HtmlCode, HttpResponseCode and
 * PostSendAction to fill the header page, set the status and run the action after sending. When a
 * ResultsPage comes back instead, the caller returns without writing a response.
 */
using System.Net;

namespace SympholightCore.Http.Modules.UserInterface
{
    internal class PatternUiItem
    {
    }

    internal class ResultsPage : UiPageResult
    {
    }

    internal class HtmlUiPage : UiPageResult
    {
        private readonly string title;
        private readonly string htmlCode;
        private readonly string popupHtmlCode;
        private readonly HttpStatusCode responseCode;
        private readonly System.Action postSendAction;

        /// <summary>
        /// This form leaves the popup empty, so UiPage.Resolve's IsNullOrEmpty check never takes a
        /// popup from such a page.
        /// </summary>
        public HtmlUiPage(string title, string htmlCode, HttpStatusCode responseCode = HttpStatusCode.OK, System.Action postSendAction = null)
        {
            this.title = title;
            this.htmlCode = htmlCode;
            this.popupHtmlCode = string.Empty;
            this.responseCode = responseCode;
            this.postSendAction = postSendAction;
        }

        public HtmlUiPage(string title, string htmlCode, string popupHtmlCode, HttpStatusCode responseCode = HttpStatusCode.OK, System.Action postSendAction = null)
        {
            this.title = title;
            this.htmlCode = htmlCode;
            this.popupHtmlCode = popupHtmlCode;
            this.responseCode = responseCode;
            this.postSendAction = postSendAction;
        }

        public string Title => title;

        public string HtmlCode => htmlCode;

        public string PopupHtmlCode => popupHtmlCode;

        public HttpStatusCode HttpResponseCode => responseCode;

        public System.Action PostSendAction => postSendAction;
    }
}
