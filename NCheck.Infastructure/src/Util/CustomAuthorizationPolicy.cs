/*
 * A WCF authorization policy that replaces the request's principal with a CustomPrincipal built
 * from the first identity WCF collected during authentication. Evaluate reads the "Identities"
 * entry from the evaluation context and throws when that entry is missing or empty.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Security.Principal;
 
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using System.ServiceModel.Web;
namespace NCheck.Infastructure.Util
{
    public class CustomAuthorizationPolicy : IAuthorizationPolicy
    {
        private Guid _Id;

        /// <summary>
        /// Returning true tells WCF the policy is complete and need not be evaluated again for this
        /// context.
        /// </summary>
        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            IIdentity client = getIdentity(evaluationContext);
 
            // WCF uses the "Principal" property as the caller's principal when the service's
            // principal permission mode is Custom.
            evaluationContext.Properties["Principal"] = new CustomPrincipal( client);



            return true;
        }

        IIdentity getIdentity(EvaluationContext ctx)
        {
            object identities;
            if (!ctx.Properties.TryGetValue("Identities", out identities))
            {
                throw new Exception("No Identity found");
            }

            IList<IIdentity> ids = identities as IList<IIdentity>;
            // A missing key, a value that is not an IList<IIdentity>, or an empty list all end in
            // the same exception, which stops authorization.
            if (ids == null || ids.Count <= 0)
            {
                throw new Exception("No Identity found");
            }
            // When there are several identities, only the first one is wrapped.
            return ids[0];
        }

        public ClaimSet Issuer
        {
            get { return ClaimSet.System; }
        }

        public string Id
        {
            get { return _Id.ToString(); }
        }

        public CustomAuthorizationPolicy() 
        {
            // Each instance gets a new GUID once, so Id returns the same value on every read of
            // one policy.
            _Id = Guid.NewGuid();
        }
        
    }
}
