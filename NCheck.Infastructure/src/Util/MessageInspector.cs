/*
 * Adds cross-origin support to a WCF service. On receipt, a request with an Origin header is
 * tagged with a BrowserRequest, and for an OPTIONS request an empty reply is prepared. WCF hands
 * the object returned by AfterReceiveRequest back to BeforeSendReply as correlation state, which
 * is how the two methods share per-request data. Before sending, the prepared reply replaces the
 * outgoing one, and CORS headers are set on the HTTP response property.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace NCheck.Infastructure.Util
{
    public class MessageInspector : IDispatchMessageInspector
    {
        private ServiceEndpoint _serviceEndpoint;
        public MessageInspector(ServiceEndpoint serviceEndpoint)
        {
            _serviceEndpoint = serviceEndpoint;
        }
        /// <summary>
        /// Returns null when there is no HTTP property or no Origin header, so BeforeSendReply
        /// leaves that reply untouched.
        /// </summary>
        public object AfterReceiveRequest(ref Message request,
                      IClientChannel channel, InstanceContext instanceContext)
        {
            BrowserRequest browserRequest = null;
            HttpRequestMessageProperty httpProperty = null;
            if (request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                httpProperty = request.Properties[HttpRequestMessageProperty.Name]
                                      as HttpRequestMessageProperty;
            }

            if (httpProperty != null &&
                !string.IsNullOrEmpty(httpProperty.Headers["Origin"]))
            {
                browserRequest = new BrowserRequest();
                if (httpProperty.Method == "OPTIONS")
                {
                    // A body-less message in the request's envelope version; it later becomes the
                    // entire response to the preflight.
                    browserRequest.Reply = Message.CreateMessage(request.Version, null);
                }

                request.Properties.Add("BrowserRequest", browserRequest);
            }
            return browserRequest;
        }

        public void BeforeSendReply(ref Message reply,
                                           object correlationState)
        {
            BrowserRequest browserRequest = correlationState as BrowserRequest;
            if (browserRequest != null)
            {
                if (browserRequest.Reply != null)
                {
                    // Swaps in the empty preflight reply that was built on receipt.
                    reply = browserRequest.Reply;
                }
                HttpResponseMessageProperty httpProperty = null;
                if (reply.Properties.ContainsKey(HttpResponseMessageProperty.Name))
                {
                    httpProperty = reply.Properties[HttpResponseMessageProperty.Name]
                         as HttpResponseMessageProperty;
                }

                // The reply may not have an HTTP response property yet, so one is created to carry
                // the headers.
                if (httpProperty == null)
                {
                    httpProperty = new HttpResponseMessageProperty();
                    reply.Properties.Add(HttpResponseMessageProperty.Name, httpProperty);
                }

                httpProperty.Headers.Set("Access-Control-Allow-Origin", "*");
                // Allowed methods and headers are sent only when a preflight reply was prepared,
                // that is, for OPTIONS requests.
                if (browserRequest.Reply != null)
                {
                    httpProperty.Headers.Set("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
                    httpProperty.Headers.Set("Access-Control-Allow-Headers",
                                            "Origin, X-Requested-With, Content-Type, Accept");
                }
            }
        }
    }

    /// <summary>
    /// Per-request marker passed as correlation state; Reply is non-null only for OPTIONS requests.
    /// </summary>
    class BrowserRequest
    {
        public Message Reply = null;

    }
}
