using Torverex.Content.Model;
using SympholightCore.Http.Core;
using SympholightCore.Http.Soap;

namespace SympholightCore.A_.B_
{
    internal class SoapValueRequestHandler
    {
        private readonly BDB service;
        private readonly CDB responder;

        public SoapValueRequestHandler(CDB responder, RuntimeContent content)
        {
            this.responder = responder;
            this.service = new BDB(responder, content);
        }

        public void HandleRequest(HttpContext context, string path, SoapEnvelope envelope)
        {
            // An envelope with no body content gets status 401. Content of a type not listed below
            // falls through with no response written.
            if (((envelope != null) ? envelope.Body?.Content : null) != null)
            {
                if (envelope.Body.Content is SoapSubscribeRequest)
                {
                    // Each request type goes to its own overload of service.H, chosen by a cast
                    // after the type test.
                    this.service.H(context, (SoapSubscribeRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapUnsubscribeRequest)
                {
                    this.service.H(context, (SoapUnsubscribeRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetSubscribedValuesRequest)
                {
                    this.service.H(context, (SoapGetSubscribedValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetValuesRequest)
                {
                    this.service.H(context, (SoapGetValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetChangedValuesRequest)
                {
                    this.service.H(context, (SoapGetChangedValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapSetValuesRequest)
                {
                    this.service.H(context, (SoapSetValuesRequest)envelope.Body.Content);
                    return;
                }
                if (envelope.Body.Content is SoapGetKeyDescriptionRequest)
                {
                    this.service.H(context, (SoapGetKeyDescriptionRequest)envelope.Body.Content);
                    return;
                }
            }
            else
            {
                this.responder.E(context, 401, EHC.H(174593));
            }
        }
    }
}
