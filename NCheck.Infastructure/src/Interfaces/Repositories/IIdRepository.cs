using System.Collections.Generic;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Interfaces.Repositories
{
    /// <summary>
    /// Data-access contract for identification policies. Policies are keyed by name rather than by
    /// numeric id.
    /// </summary>
    public interface IIdRepository
    {
        /// <summary>
        /// Adds the identifier policy.
        /// </summary>
        /// <param name="policy">The policy.</param>
        /// <returns></returns>
        bool AddIdPolicy(IdPolicy policy);

        /// <summary>
        /// Determines whether this instance can insert id policy the specified policy.
        /// </summary>
        /// <param name="policy">The policy.</param>
        /// <returns></returns>
        bool CanInsertIdPolicy(IdPolicy policy);

        /// <summary>
        /// Deletes the identifier policy.
        /// </summary>
        /// <param name="policyName">Name of the policy.</param>
        /// <returns></returns>
        bool DeleteIdPolicy(string policyName);

        /// <summary>
        /// Gets the identifier policies.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        IdPolicy GetIdPoliciesByName(string name);

        /// <summary>
        /// Gets the identifier policies.
        /// </summary>
        /// <returns></returns>
        IList<IdPolicy> GetIdPolicies();
    }
}
