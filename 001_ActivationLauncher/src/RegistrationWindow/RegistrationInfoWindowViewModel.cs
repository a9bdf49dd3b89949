/*
 * Backs a registration-details window by exposing each field of a UserRegistrationInfo as a
 * bindable property that reads and writes that object directly. Every setter raises a change for
 * AreAllRequiredFieldsFilledIn, whose value comes from the info object's IsOKToSave, so bindings
 * on it re-evaluate after each edit. The Register command saves the info and the Cancel command
 * does not. Both set DialogAccepted and then invoke the close action supplied by the caller, who
 * can read DialogAccepted once the window is gone.
 */
using System;
using System.Linq;
using SoldaTix.MVVM;
using SoldaTix.Utility;
using System.Windows.Input;

namespace ActivationLauncher.RegistrationWindow
{
    public class RegistrationInfoWindowViewModel : ViewModelBase
    {
        private readonly UserRegistrationInfo _userRegistrationInfo;
        private ICommand _registerCommand;
        private ICommand _cancelCommand;
        /// <summary>
        /// Invoked by OnRegister or OnCancel and then set to null.
        /// </summary>
        private Action _closeAction;
        public bool DialogAccepted { get; private set; }

        /// <summary>
        /// These names are raised as changed by UpdateProperties; each must match a property name
        /// below exactly, or bindings to that property are not refreshed at construction.
        /// </summary>
        private readonly string[] _propertyNames = new []
        {
            "FirstName",
            "LastName",
            "Title",
            "Company",
            "Address1",
            "Address2",
            "City",
            "State",
            "PostalCode",
            "Country",
            "Phone",
            "Email",
            "PurchasedDate",
        };


        public RegistrationInfoWindowViewModel(UserRegistrationInfo userRegistrationInfo, Action closeAction)
        {
            DialogAccepted = false;
            _userRegistrationInfo = userRegistrationInfo;
            _closeAction = closeAction;
            // Announces every field once, so any binding already attached reads the values the
            // info object starts with.
            UpdateProperties();
        }



        #region DB

        public ICommand RegisterCommand
        {
            // Created on first access and cached, so every binding receives the same command
            // instance.
            get { return _registerCommand ?? (_registerCommand = new RelayCommand(p => OnRegister())); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(p => OnCancel())); }
        }

        private void OnCancel()
        {
            DialogAccepted = false;
            _closeAction();
            _closeAction = null;
        }


        private void OnRegister()
        {
            // DialogAccepted is set and the info saved before the close action runs, so the caller
            // sees both results once the window has closed.
            DialogAccepted = true;
            
            _userRegistrationInfo.Save();
            _closeAction();
            _closeAction = null;
        }

        public bool AreAllRequiredFieldsFilledIn
        {
            get
            {
                return _userRegistrationInfo.IsOKToSave;
            }
        }

        private void UpdateProperties()
        {
            // OnPropertyChanged is passed as the per-name action, raising one notification for
            // each entry in _propertyNames.
            _propertyNames.ToList().ForEach(OnPropertyChanged);
        }

        private void RefreshRequired()
        {
            OnPropertyChanged("AreAllRequiredFieldsFilledIn");
        }
        #endregion

        #region Registration Info Properties
        public string FirstName
        {
            get { return _userRegistrationInfo.FirstName; }
            // The setter raises only the AreAllRequiredFieldsFilledIn change, not one for
            // FirstName itself; every setter below follows the same pattern.
            set { _userRegistrationInfo.FirstName = value; RefreshRequired(); }
        }

        public string LastName
        {
            get { return _userRegistrationInfo.LastName; }
            set { _userRegistrationInfo.LastName = value; RefreshRequired(); }
        }

        public string Title
        {
            get { return _userRegistrationInfo.Title; }
            set { _userRegistrationInfo.Title = value; RefreshRequired(); }
        }

        public string Company
        {
            get { return _userRegistrationInfo.Company; }
            set { _userRegistrationInfo.Company = value; RefreshRequired(); }
        }

        public string Address1
        {
            get { return _userRegistrationInfo.Address1; }
            set { _userRegistrationInfo.Address1 = value; RefreshRequired(); }
        }

        public string Address2
        {
            get { return _userRegistrationInfo.Address2; }
            set { _userRegistrationInfo.Address2 = value; RefreshRequired(); }
        }

        public string City
        {
            get { return _userRegistrationInfo.City; }
            set { _userRegistrationInfo.City = value; RefreshRequired(); }
        }

        public string State
        {
            get { return _userRegistrationInfo.State; }
            set { _userRegistrationInfo.State = value; RefreshRequired(); }
        }

        public string PostalCode
        {
            get { return _userRegistrationInfo.PostalCode; }
            set { _userRegistrationInfo.PostalCode = value; RefreshRequired(); }
        }

        public string Country
        {
            get { return _userRegistrationInfo.Country; }
            set { _userRegistrationInfo.Country = value; RefreshRequired(); }
        }

        public string Phone
        {
            get { return _userRegistrationInfo.Phone; }
            set { _userRegistrationInfo.Phone = value; RefreshRequired(); }
        }

        public string Email
        {
            get { return _userRegistrationInfo.Email; }
            set { _userRegistrationInfo.Email = value; RefreshRequired(); }
        }


        public DateTime PurchasedDate
        {
            get { return _userRegistrationInfo.PurchaseDate; }
            // Unlike the text fields, this exposes the info object's PurchaseDate under the name
            // PurchasedDate, which is the name listed in _propertyNames.
            set { _userRegistrationInfo.PurchaseDate = value; RefreshRequired(); }
        }


        #endregion
    }
}
