/*
 * Hosts the roster editor for one Schedule and wires its buttons, keys and filters to a
 * RosterViewModel that it creates and sets as the DataContext. Changing either filter combo box
 * refreshes the view model. The view model can ask for a tab to be selected, and that request is
 * moved onto the UI thread when needed. In the popups, Escape cancels or resets and Return adds or
 * updates. Exceptions in the handlers are logged to the ControlPanel logger instead of being
 * thrown on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NCheck.Core.Model;
using NCheckBioAttendance.ViewModels;
using Module.Utility.Util;
using NLogger = Module.Utility.Util.NLogger;

namespace NCheckBioAttendance.GUI.Forms
{
	/// <summary>
	/// Interaction logic for EditRosterForm.xaml
	/// </summary>		
	public partial class EditRosterForm : UserControl
	{

		#region Fields/Events

		/// <summary>
		/// Raised when the close button is clicked, so the hosting page can remove this form.
		/// </summary>
		public event EventHandler<RoutedEventArgs> ClosePage;

		private RosterViewModel _vm;

		#endregion

		#region Constructor
		
		public EditRosterForm(Schedule schedule)
		{
			InitializeComponent();

			_vm = new RosterViewModel(schedule);
			_vm.OnTabFocusRequest += OntabFocusRequested;
			DataContext = _vm;
			this.CboFilterUserOrGroup.SelectionChanged += this.CboFilterUserOrGroup_SelectionChanged;
			// Both filters share one handler because a change to either needs the same refresh of
			// the view model.
			this.CboFilterShift.SelectionChanged += this.CboFilterUserOrGroup_SelectionChanged;
		}

		#endregion

		#region Methods

		private void CboFilterUserOrGroup_SelectionChanged(
			object sender,			
			System.Windows.Controls.SelectionChangedEventArgs e)
		{
			try
			{
				if (this._vm != null)
				{
					this._vm.Refresh();
				}
			}
			catch (Exception exception)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
			}
		}

		private void OntabFocusRequested(int index)
		{
			try
			{
				// CheckAccess is false when the view model raises the request from a non-UI
				// thread. Invoke then re-enters this method on the UI thread with the same index,
				// and this call returns.
				if (!Dispatcher.CheckAccess())
				{
					Dispatcher.Invoke(new Action<int>(OntabFocusRequested), index);
					return;
				}
				RosterMainTab.ItemsSource = _vm.ScheduleInstances; //Force update
				// The selection is set after ItemsSource is reassigned, so the index refers to the
				// current list of instances.
				RosterMainTab.SelectedIndex = index;
			}
			catch (Exception ex)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(ex);
			}
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{
			ClosePage(this, e);
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			// Clears the busy flag and closes the add-instance popup. Escape also reaches this
			// through OnPopupKeyPress with null event args, which is harmless because e is not
			// read here.
			_vm.IsBusy = false;
			_vm.IsAddInstancePopupOpen = false;
		}

		private void PopupAddInstance_KeyDown(object sender, KeyEventArgs e)
		{
			OnPopupKeyPress(sender, e);
		}

		private void AutoCompleteBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			OnPopupKeyPress(sender, e);
		}

		private void PopupEditRoster_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e != null)
				{
					if (e.Key == Key.Escape)
						_vm.ResetScheduleDelegateAction.Execute();
					// Return runs the update only when CanExecute allows it. If it does not, the
					// popup stays open with its input.
					if (e.Key == Key.Return && _vm.UpdateScheduleDelegateAction.CanExecute())
						_vm.UpdateScheduleDelegateAction.Execute();
				}
			}
			catch (Exception exception)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
			}
		}

		/// <summary>
		/// To capture the keys pressed in the AutoCompleteBox/PopUp
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPopupKeyPress(object sender, KeyEventArgs e)
		{
			try
			{
				if (e != null)
				{
					if (e.Key == Key.Escape)
						BtnCancel_Click(sender, null);
					// Return adds only when CanExecute allows it, so an incomplete entry leaves
					// the popup open.
					if (e.Key == Key.Return && _vm.AddDelegateAction.CanExecute())
						_vm.AddDelegateAction.Execute();
				}
			}
			catch (Exception exception)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			_vm.IsAddInstancePopupOpen = true;
			Keyboard.Focus(ShiftCompleteBox);
			ShiftCompleteBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		private void EditRoster_Click(object sender, RoutedEventArgs e)
		{
			_vm.IsEditRosterPopupOpen = true;
			Keyboard.Focus(TextBoxName);
			TextBoxName.SelectAll();
		}

		private void EditButton_Click(object sender, RoutedEventArgs e)
		{
			// Same steps as Button_Click: it opens the add-instance popup and moves keyboard focus
			// into the shift box.
			_vm.IsAddInstancePopupOpen = true;
			Keyboard.Focus(ShiftCompleteBox);
			ShiftCompleteBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		internal void RefreshOnTabCange()
		{
			try
			{
				if (_vm != null)
				{
					// Setting this flag makes the next refresh reload users, groups and shifts as
					// well. The filter handler calls Refresh without it.
					_vm.FetchUsersGroupsAndShifts = true;
					_vm.Refresh();
				}
			}
			catch (Exception exception)
			{
				NLogger.GetLogger(ModuleName.ControlPanel).LogException(exception);
			}
		}

		// workaround for AutoCompleteBox. the parent selection change event for tab control is raised when a 
		// item in the autocompletebox is selected. set handled flag to avoid such event propagations
		private void RosterMainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			e.Handled = true;
		}
		#endregion
	}
}
