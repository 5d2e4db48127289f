/*
 * Bindable model for one day of a schedule. Day, ScheduleItems and IsInactive raise
 * PropertyChanged only when their value changes. CycleNumber, DayNumber and CurrentShedule are
 * plain properties that raise no notification. DayName is derived from Day, but no change is
 * announced for it when Day changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NCheck.Core.Model;

namespace NCheckBioAttendance.Models
{
    public class ScheduleDayInstance : INotifyPropertyChanged
    {
        public ScheduleDayInstance()
        {
            // ScheduleItems starts as an empty collection rather than null.
            ScheduleItems = new ObservableCollection<ScheduleItem>();
        }

        private DateTime _day;
        public DateTime Day
        {
            get { return _day; }
            set
            {
                if (value.Equals(_day)) return;
                _day = value;
                OnPropertyChanged();
            }
        }
        private ObservableCollection<ScheduleItem> _items;
        public ObservableCollection<ScheduleItem> ScheduleItems
        {
            get { return _items; }
            set
            {
                // This compares references, so only a different collection instance raises a
                // notification. Adding or removing items is reported by the collection itself.
                if (value == _items) return;
                _items = value;
                OnPropertyChanged();
            }
        }

        private bool _isInactive;
        public bool IsInactive
        { 
            get { return _isInactive;}
            set
            {
                if (value.Equals(_isInactive)) return;
                _isInactive = value;
                OnPropertyChanged();
            }
        }

        public int CycleNumber { get; set; }
        public int DayNumber { get; set; }
        public Schedule CurrentShedule { get; set; }
        /// <summary>
        /// The "dddd" format gives the full weekday name in the current culture; a Monday gives
        /// "Monday" under English.
        /// </summary>
        public string DayName => Day.ToString("dddd");
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, such as "Day".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
