/*
 * Stores ID policies in SQL Server through an Entity Framework context, with each policy flattened
 * into one row per identification type. Each of those rows carries the same Name and SystemId.
 * Reads match rows by Name and rebuild a single IdPolicy from them, taking its types from all
 * matching rows. Every method opens and disposes its own context, built from the connection string
 * given to the constructor.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using NCheck.Infastructure.Interfaces.Repositories;
using NCheck.Core.Model;
using AutoMapper;
using System.Data.Entity.Infrastructure;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class IdRepositorySqlServer : IIdRepository
    {
        /// <summary>
        /// Per instance, so each instance keeps the connection it was constructed with.
        /// </summary>
        private string connectionString = string.Empty;

        private NCheckDbContextSqlServer CreateContext()
        {
            // A null or empty connection string falls back to the context's parameterless
            // constructor.
            if (string.IsNullOrEmpty(connectionString))
            {
                return new NCheckDbContextSqlServer();
            }
            else
            {
                return new NCheckDbContextSqlServer(connectionString);
            }
        }

        public IdRepositorySqlServer(string connectionString)
        {
            // always need non-default configuration,
            // since we may have to use different connection strings
            // in the same appdomain
            this.connectionString = connectionString;
            // The mapper setup runs again on every construction of this repository.
            NCheck.Infastructure.Util.MapperHelper.MapInit();
        }

        public bool AddIdPolicy(IdPolicy policy)
        {
            using (NCheckDbContextSqlServer ctx = CreateContext())
            {
                // A policy with three types writes three rows that share Name and SystemId. An
                // empty IdTypes list writes no rows, yet the method still returns true.
                foreach (IdentificationType it in policy.IdTypes)
                {
                    IdPolicySqlServer p = new IdPolicySqlServer();
                    p.Name = policy.Name;
                    p.SystemId = policy.SystemId;
                    p.IdentificationType = (int)it;

                    ctx.IdPolicySqlServers.Add(p);
                }
                // All rows for the policy are saved in a single SaveChanges call after the loop.
                ctx.SaveChanges();
                return true;
            }
        }

        public bool CanInsertIdPolicy(IdPolicy policy)
        {
            using (NCheckDbContextSqlServer ctx = CreateContext())
            {
                // Only Name is compared, so a different SystemId does not make a policy with an
                // existing name insertable.
                if (ctx.IdPolicySqlServers.Where(p => p.Name == policy.Name).ToList().Count > 0)
                {
                    return false;
                }
                else
                    return true;
            }
        }

        public bool DeleteIdPolicy(string policyName)
        {
            using (NCheckDbContextSqlServer ctx = CreateContext())
            {
                // The matching rows are loaded into a list before any Remove call, so removals
                // never run while the query is still being enumerated. When no row matches,
                // nothing is removed and true is still returned.
                foreach (IdPolicySqlServer p in ctx.IdPolicySqlServers.Where(p => p.Name == policyName).ToList())
                {
                    ctx.IdPolicySqlServers.Remove(p);
                }
                ctx.SaveChanges();
                return true;
            }
        }

        public IdPolicy GetIdPoliciesByName(string name)
        {
            using (NCheckDbContextSqlServer ctx = CreateContext())
            {
                IdPolicy policy = null;
                List<IdPolicySqlServer> policyList = ctx.IdPolicySqlServers.Where(p => p.Name == name).ToList();
                if (policyList.Count > 0)
                {
                    policy = new IdPolicy();
                    List<IdentificationType> types = new List<IdentificationType>();
                    policy.Name = name;
                    // SystemId comes from the first row only, and any differing values in later
                    // rows are ignored.
                    policy.SystemId = policyList[0].SystemId;
                    foreach (IdPolicySqlServer value in policyList)
                    {
                        types.Add((IdentificationType)value.IdentificationType);
                    }
                    policy.IdTypes = types;
                }
                // Returns null when no row has this name.
                return policy;
            }
        }

        public IList<IdPolicy> GetIdPolicies()
        {
            IList<IdPolicy> policies = new List<IdPolicy>();
            using (NCheckDbContextSqlServer ctx = CreateContext())
            {
                // Each distinct name costs one further query, and rows are regrouped exactly as in
                // GetIdPoliciesByName, giving one IdPolicy per name.
                foreach (string name in ctx.IdPolicySqlServers.Select(p=>p.Name).Distinct().ToList())
                {
                    IdPolicy policy = null;
                    List<IdPolicySqlServer> policyList = ctx.IdPolicySqlServers.Where(p => p.Name == name).ToList();
                    if (policyList.Count > 0)
                    {
                        policy = new IdPolicy();
                        List<IdentificationType> types = new List<IdentificationType>();
                        policy.Name = name;
                        policy.SystemId = policyList[0].SystemId;
                        foreach (IdPolicySqlServer value in policyList)
                        {
                            types.Add((IdentificationType)value.IdentificationType);
                        }
                        policy.IdTypes = types;
                    }
                    policies.Add(policy);
                }
            }
            return policies;
        }
    }
}
