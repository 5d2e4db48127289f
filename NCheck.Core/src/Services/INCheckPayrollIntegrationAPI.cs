/*
 * Declares a named asynchronous receiver of event logs, each one a list of string key-value pairs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NCheck.Core.Services
{
    public interface INCheckPayrollIntegrationAPI
    {
        string Name { get; set; }

        Task<bool> SynchronizeEventData(IList<List<KeyValuePair<string, string>>> eventLogs);
    }
}
