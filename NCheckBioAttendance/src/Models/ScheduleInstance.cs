/*
 * Holds one occurrence of a schedule as an object that a view can bind to: a repetition number, a
 * From/To date span, a collection of per-day instances, a Schedule reference and a cycle number.
 * DayInstances, RepeatitionInstance, From and To raise PropertyChanged only when the assigned
 * value differs from the stored one, and CallerMemberName fills in the property name. Schedule and
 * CycleNumber are plain stored values.
 */
using System;
using System.ComponentModel;
using NCheck.Core.Model;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace NCheckBioAttendance.Models
{
    public class ScheduleInstance : INotifyPropertyChanged
    {
        #region Properties
        private int _repeatitionInstance;
        private DateTime _from, _to;
        private ObservableCollection<ScheduleDayInstance> _dayInstances;

        public ObservableCollection<ScheduleDayInstance> DayInstances
        {
            
            get { return _dayInstances; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references.
                // Assigning the same instance does nothing, while a different collection with
                // identical contents still raises the event. Edits inside the collection are
                // reported by the collection itself, not here.
                if (Equals(value, _dayInstances)) return;
                _dayInstances = value;
                OnPropertyChanged();
            }
        }

        public int RepeatitionInstance
        {
 
            get { return _repeatitionInstance; }
            set
            {
                if (value == _repeatitionInstance) return;
                _repeatitionInstance = value;
                OnPropertyChanged();
            }
        }

        public DateTime From
        {
            get { return _from; }
            set
            {
                // DateTime.Equals compares ticks only, so assigning a value that differs from the
                // stored one only in Kind raises no event.
                if (value.Equals(_from)) return;
                _from = value;
                OnPropertyChanged();
            }
        }
        public DateTime To
        {
            get { return _to; }
            set
            {
                if (value.Equals(_to)) return;
                _to = value;
                OnPropertyChanged();
            }
        }
        public Schedule Schedule
        {
            get 
            {
                
                return _schedule; 
            }
            // Unlike the properties above, this setter has no equality check and raises no
            // PropertyChanged.
            set 
            { 
                _schedule = value; 
            }
        }
        private Schedule _schedule;

        public int CycleNumber
        {
            get
            {
                
                return _cycleNumber;
            }
            set
            {
                _cycleNumber = value;
            }
        }
        private int _cycleNumber;
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the handler is null and the call does nothing. The delegate is
            // read once before it is invoked.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
