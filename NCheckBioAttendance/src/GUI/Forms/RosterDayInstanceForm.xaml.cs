using System.Windows;
using System.Windows.Controls;
using NCheck.Core.Model;
using NCheckBioAttendance.Models;
using NCheckBioAttendance.ViewModels;

namespace NCheckBioAttendance.GUI.Forms
{
    /// <summary>
    /// Interaction logic for RosterDayInstanceForm.xaml
    /// </summary>
    public partial class RosterDayInstanceForm : UserControl
    {
        //We register our custom properties as dependency properties
        //We declare and register a dependency properties, it has to be static and public
        public static readonly DependencyProperty ParentVMProperty =
            DependencyProperty.Register("ParentVM", typeof(RosterViewModel), typeof(RosterDayInstanceForm), new UIPropertyMetadata(null));

        //We declare and register a dependency properties, it has to be static and public
        public static readonly DependencyProperty DayInstanceProperty =
            DependencyProperty.Register("DayInstance", typeof(ScheduleDayInstance), typeof(RosterDayInstanceForm), new UIPropertyMetadata(null));

        //We declare and register a dependency properties, it has to be static and public
        public static readonly DependencyProperty ScheduleItemProperty =
            DependencyProperty.Register("ScheduleItem", typeof(ScheduleItem), typeof(RosterDayInstanceForm), new UIPropertyMetadata(null));

        /// <summary>
        /// Expected to be set, along with DayInstance and ScheduleItem, before the control loads;
        /// their default is null.
        /// </summary>
        public RosterViewModel ParentVM
        {
            get { return (RosterViewModel)GetValue(ParentVMProperty); }
            set { SetValue(ParentVMProperty, value); }
        }


        public ScheduleDayInstance DayInstance
        {
            get { return (ScheduleDayInstance)GetValue(DayInstanceProperty); }
            set { SetValue(DayInstanceProperty, value); }
        }

        public ScheduleItem ScheduleItem
        {
            get { return (ScheduleItem)GetValue(ScheduleItemProperty); }
            set { SetValue(ScheduleItemProperty, value); }
        }


        public RosterDayInstanceForm()
        {
            InitializeComponent();
            // Clearing DataContext keeps the control from inheriting its parent's context until
            // Loaded supplies its own view model.
            DataContext = null;
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is built on Loaded rather than in the constructor, because bindings
            // that set ParentVM, DayInstance and ScheduleItem have not been applied yet when the
            // constructor runs. Each Loaded event builds a fresh view model, which replaces any
            // unapplied edits.
            DataContext = new RosterDayInstanceViewModel(ParentVM, DayInstance, ScheduleItem);
        }



    }
}
