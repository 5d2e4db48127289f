/*
 * Holds the bindable state of one calendar day in an attendance schedule: its date, the event logs
 * recorded on it, flags for enabled, today, displayed month and selection, and a task status.
 * Every property setter stores the value and then raises PropertyChanged, so a bound view
 * refreshes after each assignment. Clicks reach the day through ClickCommand, which wraps MyAction
 * and the CanExecute flag in a CommandHandler. EventLogModel extends an event log view with its
 * own TaskStatus and is filled from a base instance by copying properties through reflection.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using Module.Utility;
using NCheck.Core.Model.Custom;
using NCheck.Infastructure.Util;

namespace NCheckBioAttendance.Shcedule
{
    /// <summary>
    /// Setters raise PropertyChanged even when the new value equals the old one; the event names
    /// come from MetaData constants, except for ClickCommand, which uses nameof.
    /// </summary>
    public class Day : INotifyPropertyChanged
    {
        #region Properties
        private DateTime _date;
        private List<EventLogModel> _eventList;
        private bool _enabled;
        private bool _isTargetMonth;
        private bool _isToday;
        private bool _selectedTask;
        private TaskStatus _taskStatus;

        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsToday
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isToday; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isToday = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.IsToday));
            }
        }

        public bool IsTargetMonth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isTargetMonth; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _isTargetMonth = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.IsTargetMonth));
            }
        }

        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _enabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _enabled = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.Enabled));
            }
        }

        /// <summary>
        /// Only replacing the list reference notifies; adding to or removing from the current list
        /// raises nothing, so a view sees changed contents only after the list is reassigned.
        /// </summary>
        public List<EventLogModel> EventList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _eventList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _eventList = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.EventList));
            }
        }

        public TaskStatus TaskStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _taskStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _taskStatus = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.TaskStatus));
            }
        }

        public DateTime Date
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _date; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _date = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.Date));
            }
        }

        public bool SelectedTask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _selectedTask; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _selectedTask = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(Module.Utility.Util.MetaData.SelectedTask));
            }
        }

        #endregion Properties

        #region Commands

        private ICommand _clickCommand;
        public ICommand ClickCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Until a command is assigned, each read builds a new CommandHandler without
                // storing it, so two reads give different instances, each holding the value
                // CanExecute had at that moment.
                if (_clickCommand == null)
                {
                    return new CommandHandler(MyAction, CanExecute);
                }
                return _clickCommand;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _clickCommand = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ClickCommand)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MyAction()
        {
        }

        /// <summary>
        /// Read only when ClickCommand builds a handler; as a field it raises no change
        /// notification.
        /// </summary>
        public bool CanExecute;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Day()
        {
            // Starts with an empty list so a new day never has a null EventList; no handler can be
            // attached yet, so the notification raised here reaches nobody.
            EventList = new List<EventLogModel>();
        }

        #endregion Commands
    }

    /// <summary>
    /// Adapts a parameterless action and a fixed bool to ICommand; both CanExecute and Execute
    /// ignore the command parameter.
    /// </summary>
    public class CommandHandler : ICommand
    {
        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandHandler(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(object parameter)
        {
            // A null action passed to the constructor throws here on the first execution.
            _action.Invoke();
        }

        public event EventHandler CanExecuteChanged;

        #endregion Constructors
        private readonly Action _action;
        private readonly bool _canExecute = true;
    }

    public class DayChangedEventArgs : EventArgs
    {
        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DayChangedEventArgs(Day day)
        {
            this.Day = day;
        }

        #endregion Constructors

        #region Properties

        public Day Day { get; private set; }

        #endregion Properties
    }

    /// <summary>
    /// Adds a TaskStatus to the base event log view, the same status type a Day exposes.
    /// </summary>
    public class EventLogModel : EventLogViewWithFirstAndMatchingLastEvents
    {
        public TaskStatus TaskStatus { get; set; }

        /// <summary>
        /// Initialized the inherited properties values
        /// </summary>
        /// <param name="baseClassInstance">Base Class instance</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitInhertedProperties(EventLogViewWithFirstAndMatchingLastEvents baseClassInstance)
        {
            // Properties come from the runtime type of the argument, not from EventLogModel, and
            // each is set on this instance.
            var baseProperties = baseClassInstance.GetType().GetProperties();

            foreach (var property in baseProperties)
            {
                var baseValue = property.GetValue(baseClassInstance, null);
                // Null values are skipped, so a property this instance already holds keeps its
                // value when the source has null there; non-nullable value types are never null
                // once boxed, so they are always copied.
                if (baseValue != null)
                    property.SetValue(this, baseValue, null);
            }
        }
    }
}
