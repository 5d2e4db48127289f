/*
 * A WCF service that answers a customer request with a greeting built from the given id, always
 * marked Ok.
 */
using System.ServiceModel;
using NCheck.Core.Model;
using NCheck.Core.Services;

namespace NCheck.Infastructure.Service
{
    /// <summary>
    /// One instance serves every call concurrently; it has no fields, so calls share no state.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class DummyService : IDummyService
    {
        public NCheckServiceReturnValueString GetCustomer(string customerId)
        {
            // For example, "42" yields "Hello: 42."
            return new NCheckServiceReturnValueString() { ReturnValue = (string.Format("Hello: {0}.", customerId)), Code = ReturnCode.Ok };
        }
    }
}
