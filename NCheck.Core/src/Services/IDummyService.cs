/*
 * Declares one web GET operation whose customerId is the last path segment; with no ResponseFormat
 * set, WCF replies in XML by default.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using NCheck.Core.Model;

namespace NCheck.Core.Services
{
    [ServiceContract(Namespace = "NCheck.Core.Services")]
    public interface IDummyService
    {
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "dummy/{customerId}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        NCheckServiceReturnValueString GetCustomer(string customerId);
    }
}
