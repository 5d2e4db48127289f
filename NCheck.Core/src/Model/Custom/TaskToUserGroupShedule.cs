/*
 * Links a task to a user group with a weekly day schedule, start and end times and a
 * TimeRestricted flag. The checked days live in SheduleString as comma-separated integers 0 to 6
 * in DayOfWeek order, with Sunday as 0. The seven Is...Checked properties read and edit that
 * string through IsDayEqual and SetDay, and IsDayPermitted tests a timestamp's weekday against it.
 * SheduleEquals compares two schedules by SheduleFlag and by their day sets in any order. Clone
 * copies the record with new Task and UserGroup instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model.Custom
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "TaskToUserGroupShedule")]
    [Obsolete("Use rostering")]
    public class TaskToUserGroupShedule
    {
        [DataMember]
        public UserGroup UserGroup
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMember]
        public Task Task
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMember]
        public long SheduleFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Day numbers joined by commas, in the order they were added; null or empty means no day
        /// is checked, and any piece that is not an integer makes the parsing members throw a
        /// FormatException.
        /// </summary>
        [DataMember]
        public string SheduleString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMember]
        public bool TimeRestricted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMember]
        public DateTime Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMember]
        public DateTime End
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Each weekday property uses its DayOfWeek number, which keeps SheduleString consistent
        /// with IsDayPermitted.
        /// </summary>
        public bool IsSundayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get { return IsDayEqual(0); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 0); }
        }

        public bool IsMondayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsDayEqual(1); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 1); }
        }

        public bool IsTuesdayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsDayEqual(2); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 2); }
        }

        public bool IsWednesdayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsDayEqual(3); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 3); }
        }

        public bool IsThursdayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsDayEqual(4); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 4); }
        }

        public bool IsFridayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsDayEqual(5); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 5); }
        }

        public bool IsSaturdayChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsDayEqual(6); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetDay(value, 6); }
        }

        /// <summary>
        /// Parses the whole string on each call; for "1,3,5" day 3 (Wednesday) gives true and day 0
        /// (Sunday) gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDayEqual(int day)
        {
            if (string.IsNullOrEmpty(SheduleString))
                return false;

            return SheduleString.Split(',')
                  .Select(int.Parse)
                  .ToList()
                  .Contains(day);
        }

        /// <summary>
        /// Adds or removes one day number. Adding to an empty string gives just that day, such as
        /// "4". Adding 5 to "1,3" gives "1,3,5", and adding a day already present changes nothing.
        /// New days go at the end unsorted, so adding 1 to "5" gives "5,1".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDay(bool value, int day)
        {
            if (value)
            {
                if (string.IsNullOrEmpty(SheduleString))
                {
                    SheduleString = day.ToString();
                    return;
                }

                if (!SheduleString.Split(',')
                    .Select(int.Parse)
                    .ToList()
                    .Contains(day))
                {
                    SheduleString = String.Format("{0},{1}", SheduleString, day);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(SheduleString))
                {
                    // Removing 3 from "1,3" leaves "1"; removing the only day leaves an empty
                    // string rather than null, and unchecking on an empty string does nothing.
                    var days = SheduleString.Split(',').Select(int.Parse).ToList();
                    days.Remove(day);

                    if (days.Count > 0)
                        SheduleString = string.Join(",", days);
                    else
                        SheduleString = string.Empty;
                }
            }
        }

        /// <summary>
        /// Different SheduleFlag values make two schedules unequal whatever their days.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SheduleEquals(TaskToUserGroupShedule userGroupToTaskShedule)
        {
            if (this.SheduleFlag != userGroupToTaskShedule.SheduleFlag)
            {
                return false;
            }

            //if both string schedule empty - they are equal 
            if (string.IsNullOrEmpty(this.SheduleString) && string.IsNullOrEmpty(userGroupToTaskShedule.SheduleString))
            {
                return true;
            }

            // If only one side is empty, its count of 0 against a nonzero count makes them
            // unequal; with equal counts, each day here must appear in the other list, so "1,3"
            // equals "3,1".
            var daysArray1 = new List<int>();
            if (!string.IsNullOrEmpty(this.SheduleString))
            {
                daysArray1 = this.SheduleString.Split(',').Select(int.Parse).ToList();
            }

            var daysArray2 = new List<int>();
            if (!string.IsNullOrEmpty(userGroupToTaskShedule.SheduleString))
            {
                daysArray2 = userGroupToTaskShedule.SheduleString.Split(',').Select(int.Parse).ToList();
            }

            if (daysArray1.Count != daysArray2.Count)
            {
                return false;
            }

            foreach (var day in daysArray1)
                if (!daysArray2.Contains(day))
                {
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Task and UserGroup are rebuilt through their constructors that take an existing
        /// instance, so the clone does not hold the source's Task and UserGroup objects; the flag,
        /// string, bool and times are assigned directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskToUserGroupShedule Clone()
        {
            return new TaskToUserGroupShedule()
            {
                Task = new Model.Task(this.Task),
                UserGroup = new Model.UserGroup(this.UserGroup),
                SheduleFlag = this.SheduleFlag,
                SheduleString = this.SheduleString,
                TimeRestricted = this.TimeRestricted,
                Start = this.Start,
                End = this.End
            };
        }

        /// <summary>
        /// DayOfWeek casts to 0 for Sunday through 6 for Saturday, so a Friday timestamp checks day
        /// 5; only the weekday is tested here, not Start, End or TimeRestricted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDayPermitted(DateTime timestamp)
        {
            return IsDayEqual((int)timestamp.DayOfWeek);
        }
    }
}
