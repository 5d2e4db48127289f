using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Module.Utility.Util
{
    /// <summary>
    /// View model for the custom dialog.
    /// </summary>
    public class CustomDialogExampleContent : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Command used to trigger the close action.
        /// </summary>
        private readonly ICommand _closeCommand;

        /// <summary>
        /// Used to store the first name of the person.
        /// </summary>
        private string _firstName;

        /// <summary>
        /// Used to store the last name of the person.
        /// </summary>
        private string _lastName;
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// Construct a new view model. 
        /// </summary>
        /// <param name="closeHandler">The delegate which will be executed when the close command is triggered.</param>
        public CustomDialogExampleContent(Action<CustomDialogExampleContent> closeHandler)
        {
            // The lambda ignores the command parameter, so the handler always receives this view
            // model rather than whatever the view binds as the parameter.
            this._closeCommand = new SimpleCommand { ExecuteDelegate = o => closeHandler(this) };
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Gets the command used to trigger the close action.
        /// </summary>
        public ICommand CloseCommand
        {
            // The same command instance is returned on every read, because it is created once in
            // the constructor.
            get { return this._closeCommand; }
        }
        #endregion // Properties

        #region INotifyPropertyChanged members
        /// <summary>
        ///  Event raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // The event is null while nothing is subscribed, so raising it unchecked would throw.
            if (this.PropertyChanged != null)
            {
                // A null property name tells bindings that every property may have changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion // INotifyPropertyChanged members
    }
}
