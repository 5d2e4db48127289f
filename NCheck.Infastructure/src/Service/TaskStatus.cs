/*
 * Lists four task states; Error, the first, is the default.
 */
using System.Web;

namespace NCheck.Infastructure.Service
{
    public enum TaskStatus
    {
        Error,
        NoTask,
        NoError,
        HasTask
    }
}
