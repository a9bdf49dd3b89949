/*
 * Backs a busy overlay. Callers switch it on and off through SetBusyIndicatorVisible, and bindings
 * read IsBusy, Description, CancelButtonEnabled and two string properties that map the flags to
 * "Visible" or "Hidden". When built with an ICancelable, the cancel command sets that object's
 * ThreadCancelled, raises CancelClicked and then disables the cancel button. Each change raises
 * property-changed notifications through ViewModelBase so bound views refresh.
 */
using System.Windows.Input;
using SoldaTix.MVVM;
using SoldaTix.Utility;

namespace SoldaTix.BusyIndicator
{
    public class BusyIndicatorViewModel : ViewModelBase, IBusyIndicator
    {
        private RelayCommand _cancelCommand;
        /// <summary>
        /// Null when the parameterless constructor is used; in that case a cancel click has no
        /// effect.
        /// </summary>
        private readonly ICancelable _cancelable;
        private bool _cancelButtonEnabled;

        /// <summary>
        /// Leaves IsBusy false and Description unset until SetBusyIndicatorVisible is called.
        /// </summary>
        public BusyIndicatorViewModel(ICancelable cancelable)
        {
            _cancelable = cancelable;
            IsCancelable = false;
        }

        public BusyIndicatorViewModel()
        {
            IsBusy = false;
            IsCancelable = false;
            Description = "";
        }

        public ICommand CancelCommand
        {
            get
            {
                // Created on first read and then reused, so every binding gets the same command
                // instance; the command parameter is ignored.
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => OnCancel());
                }
                return _cancelCommand;
            }
        }

        private void OnCancel()
        {
            if (_cancelable != null)
            {
                // The flag is set before CancelClicked fires, so handlers already see the work
                // marked as cancelled.
                _cancelable.ThreadCancelled = true;
                if (CancelClicked != null)
                {
                    CancelClicked(this, null);
                }
                CancelButtonEnabled = false;
            }
        }

        #region IBusyIndicator Members

        public bool IsBusy { get; private set; }

        public bool IsCancelable { get; private set; }

        public string BusyIndicatorVisible
        {
            get
            {
                return (IsBusy) ? "Visible" : "Hidden";
            }
            set
            {
                // Only the exact text "Visible" turns the overlay on. "Collapsed", "Hidden" or any
                // other value turns it off, and null throws.
                IsBusy = value.Equals("Visible");
                OnPropertyChanged("BusyIndicatorVisible");
                OnPropertyChanged("IsBusy");
            }
        }

        public string CancelButtonVisible
        {
            get
            {
                return (IsCancelable) ? "Visible" : "Hidden";
            }
            set
            {
                IsCancelable = value.Equals("Visible");
                OnPropertyChanged("CancelButtonVisible");
                OnPropertyChanged("IsCancelable");
            }
        }

        public string Description { get; private set; }


        /// <summary>
        /// Changes only the busy flag; the description and cancel state keep their last values.
        /// </summary>
        public void SetBusyIndicatorVisible(bool isVisible)
        {
            IsBusy = isVisible;
            OnPropertyChanged("BusyIndicatorVisible");
            OnPropertyChanged("IsBusy");
        }

        public void SetBusyIndicatorVisible(bool isVisible, string description, bool isCancelable = false)
        {
            IsBusy = isVisible;
            Description = description;
            OnPropertyChanged("Description");
            OnPropertyChanged("BusyIndicatorVisible");
            OnPropertyChanged("IsBusy");
            IsCancelable = isCancelable;
            OnPropertyChanged("CancelButtonVisible");
            // Example: isVisible true and isCancelable false give a disabled button; the button is
            // enabled only when both are true.
            CancelButtonEnabled = isVisible & isCancelable;
        }

        public event CancelCommandEventHandler CancelClicked;

        /// <summary>
        /// Used to enable / disable the Cancel Button.
        /// </summary>
        public bool CancelButtonEnabled
        {
            get
            {
                return _cancelButtonEnabled;
            }
            set
            {
                _cancelButtonEnabled = value;
                OnPropertyChanged("CancelButtonEnabled");
            }
        }

        #endregion
    }
}
