/*
 * Holds one configured external executable and the event and peripheral it is tied to, as a data
 * contract serialized under the name CustomerSettings. ExecutablePath packs the program path and
 * its extra arguments into one string, which RawExecutablePath and GetOptionalArgs take apart on
 * read. EventIds is a comma-separated string, and each time it is set the EventIdentifiers list is
 * rebuilt from it, so the two stay in step only when they are changed through EventIds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerSettings")]
    public class ExternalExecutable
    {   
        /// <summary>
        /// Id of -1 marks an unsaved entry; EventIdentifiers stays null until EventIds is first
        /// assigned.
        /// </summary>
        public ExternalExecutable()
        {
            _evtIds = string.Empty;
            Id = -1;
        }
        
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string ExecutablePath { get; set; }
        public string RawExecutablePath
        {
            get
            {
                if (string.IsNullOrEmpty(ExecutablePath))
                {
                    return string.Empty;
                }
                // Keeps only the text before the first '?', e.g. "tool.exe?x" gives "tool.exe"; a
                // path with no '?' comes back whole.
                return ExecutablePath.Split('?')[0];
            }
        }
        public List<string> GetOptionalArgs()
        {
            if (!string.IsNullOrEmpty(ExecutablePath))
            {
                // Every piece after the first '&' is an argument, e.g. "tool.exe&x&y" gives ["x",
                // "y"]; with no '&' the method returns null, as it does for an empty path.
                List<string> optionalArgs = ExecutablePath.Split('&').ToList();
                if (optionalArgs.Count > 1)
                {
                    optionalArgs.RemoveAt(0);
                    return optionalArgs;
                }
            }
            return null;
        }
        [DataMember]
        public bool EventArgs { get; set; }
        [DataMember]
        public long CustomerId { get; set; }
        [DataMember]
        public string ClientCode { get; set; }
        [DataMember]
        public long TaskId { get; set; }
        [DataMember]
        [System.Obsolete]
        public long EventId { get; set; }
        public List<int> EventIdentifiers { get; set; }
        [DataMember]
        public string EventIds
        {
            get { return _evtIds; }
            set
            {
                // The field must be stored before parsing, because GetEventIdentifiers reads it
                // back through EventIds.
                _evtIds = value;
                EventIdentifiers = GetEventIdentifiers();
            }
        }
        [DataMember]
        public string EventDescription { get; set; }
        [DataMember]
        public long PeripheralId { get; set; }
        [DataMember]
        public string PeripheralDescription { get; set; }
        [DataMember]
        public System.DateTime LastUpdatedTime { get; set; }

        private string _evtIds;

        /// <summary>
        /// Entries that are not integers are skipped, so "3,x,5" yields [3, 5]; null or empty input
        /// yields an empty list.
        /// </summary>
        private List<int> GetEventIdentifiers()
        {
            List<int> eventIds = new List<int>();
            try
            {
                if (!string.IsNullOrEmpty(EventIds))
                {
                    var commaSeperatedIds = EventIds.Split(',');
                    foreach (var eventId in commaSeperatedIds)
                    {
                        int value = 0;
                        if (int.TryParse(eventId, out value))
                        {
                            eventIds.Add(value);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return eventIds;
        }
    }
}
