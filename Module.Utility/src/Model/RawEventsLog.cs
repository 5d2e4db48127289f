/*
 * Extends User with a name and nullable check-in time, check-out time and date. These properties
 * only store values and raise no change events, so bound views won't see later edits on their own.
 */
using System;
using NCheck.Core.Model;

namespace Module.Utility.Model
{
    public class RawEventsLog : User
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set 
            { 
                _name = value; 
            }
        }

        /// <summary>
        /// Null until assigned; null means no time has been set.
        /// </summary>
        private DateTime? _checkinTime;
        public DateTime? CheckinTime
        {
            get { return _checkinTime; }
            set
            {
                _checkinTime = value;
            }
        }

        private DateTime? _checkOutTime;
        public DateTime? CheckOutTime
        {
            get { return _checkOutTime; }
            set
            {
                _checkOutTime = value;
            }
        }

        private DateTime? _date;
        public DateTime? Date
        {
            get { return _date; }
            set
            {
                _date = value;
            }
        }
    }
}
