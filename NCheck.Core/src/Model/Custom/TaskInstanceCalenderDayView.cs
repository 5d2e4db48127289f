/*
 * Data-contract view holding a task id, a day start, a list of TaskInstanceStatus values and an
 * occurrence count. The constructor gives StatusList an empty List so callers can add to it at
 * once, though the setter can replace it or set it to null.
 */
namespace NCheck.Core.Model.Custom
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Namespace="NCheck.Core.Model", Name="TaskInstanceCalenderDayView")]
    public class TaskInstanceCalenderDayView
    {
        private long TaskIdField;
        
        private System.DateTime DayBeginField;
        
        private System.Collections.Generic.IList<TaskInstanceStatus> StatusListField;
        
        private int TotalTaskOccurencesField;
        
        public TaskInstanceCalenderDayView()
        {
            // Starts empty rather than null; DataContractSerializer does not run constructors, so
            // a deserialized view gets its list only from the incoming data.
            this.StatusList = new List<TaskInstanceStatus>();
        }
        
        /// <summary>
        /// TaskId has no DataMember attribute, so data-contract serialization skips it and a
        /// deserialized view holds 0 here.
        /// </summary>
        public long TaskId
        {
            get
            {
                return this.TaskIdField;
            }
            set
            {
                this.TaskIdField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.DateTime DayBegin
        {
            get
            {
                return this.DayBeginField;
            }
            set
            {
                this.DayBeginField = value;
            }
        }
        
        [DataMemberAttribute()]
        public System.Collections.Generic.IList<TaskInstanceStatus> StatusList
        {
            get
            {
                return this.StatusListField;
            }
            set
            {
                this.StatusListField = value;
            }
        }
        
        /// <summary>
        /// Stored separately from StatusList; nothing here keeps it equal to StatusList.Count.
        /// </summary>
        [DataMemberAttribute()]
        public int TotalTaskOccurences
        {
            get
            {
                return this.TotalTaskOccurencesField;
            }
            set
            {
                this.TotalTaskOccurencesField = value;
            }
        }
    }
}
