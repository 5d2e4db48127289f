/*
 * Declares a JSON web contract of two operations, both naming the user by a numeric id that WCF
 * parses from the query string.
 */
using NCheck.Core.Model;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NCheck.Core.Services
{
    [ServiceContract(Namespace = "NCheck.Core.Services")]
    public interface IBiometricUpdateService
    {
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "updatebiometric?userId={userId}&biometricId={biometricId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        BiometricUpdateResult UpdateBiometric(long userId, long biometricId);

        /// <summary>
        /// With Bare style and userId bound to the URI, the password is the only body parameter, so
        /// the request body is a bare JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "updateuserpassword?userId={userId}", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        bool UpdateUserPassword(long userId, string password);
    }
}
