/*
 * Routes SOAP subscription requests by the runtime type of the envelope body's content. Each
 * recognised type goes to the matching overload of a SubscriptionManagerCommandHandler, which is
 * built in the constructor from the same web API handler and runtime content. An envelope with no
 * body content gets an error reply sent through the web API handler.
 */
using SympholightCore.Http;
using SympholightCore.Http.Core;
using SympholightCore.Http.Soap;
using Torverex.Content.Model;

namespace SympholightCore.AppHandler
{
    internal class SubscriptionManagerHandler
    {

        private readonly SubscriptionManagerCommandHandler _subscriptionManagerCommandHandler;
        private readonly SympholightWebApiHandler _sympholightWebApiHandler;

        public SubscriptionManagerHandler(SympholightWebApiHandler sympholightWebApiHandler, RuntimeContent runtimeContent)
        {
            _sympholightWebApiHandler = sympholightWebApiHandler;
            // The command handler is created and owned by this instance. It shares the web API
            // handler that this class also uses for error replies.
            _subscriptionManagerCommandHandler = new SubscriptionManagerCommandHandler(sympholightWebApiHandler, runtimeContent);
        }

        public void ProcessRequest(HttpContext context, string urlPath, SoapEnvelope soapAction)
        {
            // A null envelope, null body or null content all lead to the error branch.
            if(soapAction?.Body?.Content != null)
            {
                // Types are tested in order and the first match wins. Content of any other type
                // matches none of them, so no response is sent from this method.
                if(soapAction.Body.Content is SoapSubscribeRequest soapSubscribeRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapSubscribeRequest);
                else if (soapAction.Body.Content is SoapUnsubscribeRequest soapUnsubscribeRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapUnsubscribeRequest);
                else if (soapAction.Body.Content is SoapGetSubscribedValuesRequest soapGetSubscribedValuesRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapGetSubscribedValuesRequest);
                else if (soapAction.Body.Content is SoapGetValuesRequest soapGetValuesRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapGetValuesRequest);
                else if (soapAction.Body.Content is SoapGetChangedValuesRequest soapGetChangedValuesRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapGetChangedValuesRequest);
                else if (soapAction.Body.Content is SoapSetValuesRequest soapSetValuesRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapSetValuesRequest);
                else if (soapAction.Body.Content is SoapGetKeyDescriptionRequest soapGetKeyDescriptionRequest)
                    _subscriptionManagerCommandHandler.ProcessRequest(context, soapGetKeyDescriptionRequest);
            }
            else
            {
                _sympholightWebApiHandler.SendErrorResponse(context, 401, "No SOAP message found in POST request.");
            }
        }
    }
}
