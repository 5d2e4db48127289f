/*
 * Declares a JSON REST contract over three resources (users, events and user identification
 * records), each at its own path, with the HTTP verb choosing put, get or delete. Every operation
 * locates its user through the code and refField query values. Events also take a timestamp or a
 * from/to pair, and all of these arrive as strings. WCF treats query values as optional, so an
 * absent one arrives as null and the implementation has to handle it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NCheck.Core.Model;

namespace NCheck.Core.Services
{
    [ServiceContract(Namespace = "NCheck.Core.Services")]
    public interface INCheckRestAPI
    {
        /// <summary>
        /// Bare style allows a single body parameter, so the JSON body deserializes straight into
        /// entity while code and refField come from the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "users?code={code}&refField={refField}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageUserResult PutUser(string code, string refField, NCheckUser entity);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "users?code={code}&refField={refField}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageUserResult GetUser(string code, string refField);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "users?code={code}&refField={refField}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageUserResult DeleteUser(string code, string refField);

        /// <summary>
        /// The timestamp stays a string in the contract, so no format is enforced at this layer.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "events?code={code}&refField={refField}&timestamp={timestamp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageEventResult PutEvent(string code, string refField, string timestamp, NCheckEvent entity);

        /// <summary>
        /// from and to are read as unchecked strings; the contract leaves their format and meaning
        /// to the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "events?code={code}&refField={refField}&from={from}&to={to}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageEventResult GetEvents(string code, string refField, string from, string to);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "events?code={code}&refField={refField}&timestamp={timestamp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageEventResult DeleteEvent(string code, string refField, string timestamp);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "user/identification?code={code}&refField={refField}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageBiometrcResult GetIdentificationRecords(string code, string refField);

        /// <summary>
        /// Unlike its neighbours this uses Wrapped style. The request body must be a JSON object
        /// whose records property holds the list, and the reply is wrapped in a
        /// PutIdentificationRecordsResult property.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT", UriTemplate = "user/identification?code={code}&refField={refField}", BodyStyle = WebMessageBodyStyle.Wrapped, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageBiometrcResult PutIdentificationRecords(string code, string refField, List<UserIdentificationRecord> records);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "user/identification?code={code}&refField={refField}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ManageBiometrcResult DeleteIdentificationRecords(string code, string refField);
    }
}
