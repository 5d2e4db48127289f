/*
 * Stores ID policies through an EF SQLite context by turning each core policy into one row per
 * identification type, with every row carrying the policy's name and SystemId. Reading goes the
 * other way: rows with the same name are gathered back into one core policy. Each method opens and
 * disposes its own context. CanInsertIdPolicy returns false as soon as any row carries the name,
 * and AddIdPolicy writes rows without checking the name itself.
 */
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using NCheck.Infastructure.Util;
using NCheck.Infastructure.Interfaces.Repositories;
using AutoMapper;


namespace NCheck.Infastructure.Repositories.Ef.SQLite
{
    public class IdRepository : IIdRepository
    {
        /// <summary>
        /// Per instance, so each repository keeps the connection string it was constructed with.
        /// </summary>
        string _conn = string.Empty;
        /// <summary>
        /// Gives a fresh context on each call. When the stored connection string is null or empty,
        /// it uses the context's parameterless constructor.
        /// </summary>
        NCheckDbContext GetDbContext()
        {
            if (String.IsNullOrEmpty(_conn))
                return new NCheckDbContext();
            return new NCheckDbContext(_conn);
        }

        public IdRepository(string connectionString)
        {
            _conn = connectionString;
            // Runs the mapper setup again each time a repository is built.
            MapperHelper.MapInit();
        }

        public bool AddIdPolicy(NCheck.Core.Model.IdPolicy policy)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                // Writes one row per type, so a policy "A" with two types gives two rows named "A"
                // with the same SystemId. An empty IdTypes adds no rows, and the method still
                // returns true.
                foreach (IdentificationType type in policy.IdTypes)
                {
                    Infastructure.Repositories.Ef.SQLite.IdPolicy idPolicyEntity = new Infastructure.Repositories.Ef.SQLite.IdPolicy();
                    idPolicyEntity.Name = policy.Name;
                    idPolicyEntity.SystemId = policy.SystemId;
                    // The enum is stored as its int value and cast back to the enum on read.
                    idPolicyEntity.IdentificationType = (int)type;

                    context.IdPolicies.Add(idPolicyEntity);

                }
                // A single SaveChanges commits all the rows of the policy together.
                context.SaveChanges();
                return true;
            }
        }
        public bool CanInsertIdPolicy(NCheck.Core.Model.IdPolicy policy)
        {

            using (NCheckDbContext context = GetDbContext())
            {
                var idPolicyTypeExists = (from key in context.IdPolicies
                                          where key.Name == policy.Name
                                          select key);
                // Loads the matching rows only to count them; one match is enough to refuse.
                if (idPolicyTypeExists.ToList().Count > 0)
                    return false;


                return true;
            }
        }
        public bool DeleteIdPolicy(string policyName)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                // The matches are loaded into a list before removing. The method returns true even
                // when no row has the name.
                var idPolicies = (from key in context.IdPolicies
                                  where key.Name == policyName
                                  select key).ToList();
                foreach (var idPolicy in idPolicies)
                {
                    context.IdPolicies.Remove(idPolicy);
                }
                context.SaveChanges();
                return true;
            }
        }
        public NCheck.Core.Model.IdPolicy GetIdPoliciesByName(string name)
        {
            using (NCheckDbContext context = GetDbContext())
            {
                // Stays null when no rows match. Name, IdTypes and SystemId are filled in; SystemId
                // is taken from the first row.
                NCheck.Core.Model.IdPolicy policy = null;
                var query = (from t in context.IdPolicies
                             where t.Name == name
                             select t);

                var list = query.ToList();
                if (list.Count > 0)
                {
                    policy = new NCheck.Core.Model.IdPolicy();
                    List<IdentificationType> idTypes = new List<IdentificationType>();
                    policy.Name = name;
                    policy.SystemId = list[0].SystemId;
                    foreach (Infastructure.Repositories.Ef.SQLite.IdPolicy item in list)
                    {
                        idTypes.Add((IdentificationType)item.IdentificationType);
                    }
                    policy.IdTypes = idTypes;
                }
                return (policy);
            }
        }
        public IList<NCheck.Core.Model.IdPolicy> GetIdPolicies()
        {
            List<NCheck.Core.Model.IdPolicy> idPolicies = new List<NCheck.Core.Model.IdPolicy>();
            using (NCheckDbContext context = GetDbContext())
            {
                // Reads the distinct names first, then runs one query per name to collect that
                // policy's rows.
                var query = context.IdPolicies.Select(t => t.Name).Distinct().ToList();
                foreach (var name in query)
                {
						NCheck.Core.Model.IdPolicy policy = null;
						var namequery = (from t in context.IdPolicies
										 where t.Name == name
										 select t);

						var list = namequery.ToList();
						if (list.Count > 0)
						{
							policy = new NCheck.Core.Model.IdPolicy();
							List<IdentificationType> idTypes = new List<IdentificationType>();


							policy.Name = name;
							policy.SystemId = list[0].SystemId;
							foreach (Infastructure.Repositories.Ef.SQLite.IdPolicy item in list)
							{
								idTypes.Add((IdentificationType)item.IdentificationType);
							}
							policy.IdTypes = idTypes;
						}
						// Adds policy as null if the per-name query returned no rows.
						idPolicies.Add(policy);
                }
            }
            return idPolicies;
        }
    }
}
