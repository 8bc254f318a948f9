/*
 * Routes a parsed SOAP envelope to the SoapDispatcher handler that matches the runtime type of its
 * body content. An envelope without body content is answered with status 401 and a fixed message.
 * A body of any other type falls through with nothing sent from here.
 */
using Torverex.Content.Model;
using SympholightCore.Http.Core;
using SympholightCore.Http.Soap;
using A;

namespace SympholightCore.A_.B_
{
    internal class SoapValueRequestHandler
    {
        private readonly SoapDispatcher service;
        private readonly UpnPWebApiService responder;

        public SoapValueRequestHandler(UpnPWebApiService responder, RuntimeContent content)
        {
            this.responder = responder;
            // The dispatcher shares the same responder and content as this handler.
            this.service = new SoapDispatcher(responder, content);
        }

        public void HandleRequest(HttpContext context, string path, SoapEnvelope envelope)
        {
            // A null envelope, body or content leads to the 401 answer.
            if (((envelope != null) ? envelope.Body?.Content : null) != null)
            {
                // The first matching type test wins, so the order decides where content that
                // matches more than one type goes.
                if (envelope.Body.Content is SoapSubscribeRequest)
                {
                    // Each request type goes to its own overload of service.Handle, chosen by a cast
                    // after the type test.
                    this.service.Handle(context, (SoapSubscribeRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapUnsubscribeRequest)
                {
                    this.service.Handle(context, (SoapUnsubscribeRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetSubscribedValuesRequest)
                {
                    this.service.Handle(context, (SoapGetSubscribedValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetValuesRequest)
                {
                    this.service.Handle(context, (SoapGetValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetChangedValuesRequest)
                {
                    this.service.Handle(context, (SoapGetChangedValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapSetValuesRequest)
                {
                    this.service.Handle(context, (SoapSetValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetKeyDescriptionRequest)
                {
                    this.service.Handle(context, (SoapGetKeyDescriptionRequest)envelope.Body.Content);
                    return;
                }
            }
            else
            {
                this.responder.Send(context, 401, EHC.H(174593));
            }
        }
    }
}
