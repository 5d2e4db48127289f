/*
 * Supplies a thread principal whose roles are recomputed from the identity's name on each role
 * query. It must be installed as Thread.CurrentPrincipal for getCurrent to find it.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace NCheck.Infastructure.Util
{
    class CustomPrincipal : IPrincipal
    {
        private IIdentity iid;
        private string[] roles;

        public CustomPrincipal( IIdentity iid)
        {
            this.iid = iid;
        }

        /// <summary>
        /// Returns null when no principal is set or it is another type.
        /// </summary>
        public static CustomPrincipal getCurrent()
        {
            return Thread.CurrentPrincipal as CustomPrincipal;
        }

        #region IPrincipal Members

        public IIdentity Identity
        {
            get { return iid; }
        }

        public string[] Roles
        {
            get { UpdateRoles(); return roles; }
         
        }

        public bool IsInRole(string role)
        {
            // Role matching is exact and case-sensitive.
            UpdateRoles(); return roles.Contains(role);
        }

        /// <summary>
        /// Requires a non-null identity; subclasses can override this to change the name-to-role
        /// mapping.
        /// </summary>
        protected virtual void UpdateRoles()
        {
            // The administrator's logins, which CustomUserNameValidator checks against the administrator's stored password and PIN.
            if(iid.Name=="operator" || iid.Name=="superuser") {
                roles = new string[] { "ActualAdmin" };
            } else {
                roles = new string[] { "GuestUser" };
            }
           
        }

        #endregion
    }
}
