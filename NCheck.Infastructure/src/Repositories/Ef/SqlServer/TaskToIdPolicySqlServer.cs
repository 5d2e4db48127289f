/*
 * Links a task to an id policy by name rather than id, so only the task has a navigation property.
 */
using AutoMapper;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class TaskToIdPolicySqlServer
    { 
        public long TaskId { get; set; }
        public string IdPolicyName { get; set; }
        public long TaskToIdPolicyId { get; set; }

        
        public virtual TaskSqlServer TaskSqlServer { get; set; }
    }
}
