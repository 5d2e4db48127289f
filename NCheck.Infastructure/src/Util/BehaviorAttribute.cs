/*
 * A WCF behavior that, when applied to a service endpoint, adds a MessageInspector built for that
 * endpoint to the endpoint's dispatcher, so that inbound service-side messages pass through it.
 * The type can also be used as an attribute and as an operation behavior. Every hook other than
 * the endpoint dispatch hook is empty, so applying it to an operation or to a client proxy changes
 * nothing.
 */
using NCheck.Core.Model;
using NCheck.Infastructure;
using NCheck.Infastructure.Repositories;
using NCheck.Infastructure.Util;
using System;
using System.IdentityModel.Policy;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace NCheck.Infastructure.Util
{
    public class BehaviorAttribute : Attribute, IEndpointBehavior, IOperationBehavior
    {
        #region IEndpointBehavior Members

        public void Validate(ServiceEndpoint endpoint)
        {
           
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
            
        }

        /// <summary>
        /// This runs when the service host builds the dispatcher, and each endpoint that carries
        /// the behavior gets its own inspector.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MessageInspector(endpoint));
        }

        /// <summary>
        /// Client proxies get no inspector because this hook does nothing.
        /// </summary>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
           
        }

        #endregion

        #region IOperationBehavior Members

        public void Validate(OperationDescription operationDescription)
        {
            
        }

        /// <summary>
        /// Operation-level dispatch is left unchanged; the inspector is attached only through the
        /// endpoint hook above.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
           
        }

        public void AddBindingParameters(OperationDescription operationDescription, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }
        #endregion
    }
}
