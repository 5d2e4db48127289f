/*
 * Event argument that carries the numeric identifier of an event log entry; the value stays zero
 * until it is set.
 */
using System;
using System.Runtime.CompilerServices;

namespace Module.Utility.Util
{
    public class NCancelEventLogArgs : EventArgs
    {
        private long eventLogId;
        public long EventLogId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return eventLogId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { eventLogId = value; }
        }
    }
}
