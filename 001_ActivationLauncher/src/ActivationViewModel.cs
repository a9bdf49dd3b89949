/*
 * Runs the main window's online registration. Register checks that the registration service
 * answers, then asks for the buyer's details through the registration launcher. It passes those
 * details, with the bound AUI number and registration code, to ActivationModel and shows either
 * the service's answer or the error. StatusText asks the licence library anew on every read, so a
 * property change after a registration attempt is enough to refresh it.
 */
using System;
using System.Windows.Input;
using ActivationLauncher.Properties;
using ActivationLauncher.RegistrationWindow;
using log4net;
using SoldaTix.Diagnostics;
using SoldaTix.MVVM;
using SoldaTix.MessageBox;
using SoldaTix.Network;

namespace ActivationLauncher
{
    /// <summary>
    /// The main window: the licence status and the online registration. Register checks the
    /// connection to the registration service, asks for the buyer's details and sends them with
    /// the AUI number and registration code typed in; the service's answer is shown.
    /// </summary>
    public class ActivationViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ActivationViewModel));

        private readonly ActivationModel _activationModel;
        private readonly IMessageShower _messageShower;
        private readonly INetworkConnVerifier _networkConnVerifier;
        private readonly IRegistrationLauncher _registrationLauncher;
        private ICommand _registerCommand;
        private ICommand _closeCommand;

        public event Action RequestClose;

        public ActivationViewModel(ActivationModel activationModel, IMessageShower messageShower,
            INetworkConnVerifier networkConnVerifier)
        {
            _activationModel = activationModel;
            _messageShower = messageShower;
            _networkConnVerifier = networkConnVerifier;
            _registrationLauncher = new RegistrationLauncher();
        }

        public string ProductName
        {
            get { return _activationModel.ProductName; }
        }

        public string StatusText
        {
            get
            {
                // Once activated, only the fixed text is shown. Otherwise the remaining trial days
                // go in as the first format argument, so 12 days left is passed as 12.
                return _activationModel.IsActivated
                    ? Strings.StatusActivated
                    : string.Format(Strings.StatusTrialDays, _activationModel.TrialDaysRemaining);
            }
        }

        public string FullAUINumber { get; set; }

        public string RegistrationCode { get; set; }

        public ICommand RegisterCommand
        {
            // Created on the first read and then reused, so every binding gets the same command.
            get { return _registerCommand ?? (_registerCommand = new RelayCommand(p => OnRegister())); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(p => OnRequestClose())); }
        }

        private void OnRegister()
        {
            // The check targets the address the registration will be sent to, so a network or
            // proxy failure stops the flow before the user types any details.
            string serviceUrl = ProductRegistration.CreateWebService().Url;
            if (!_networkConnVerifier.VerifyConnection(serviceUrl))
            {
                _messageShower.ShowError(Strings.NoConnection);
                return;
            }

            bool cancelled;
            IUserRegistrationInfo userRegistrationInfo = _registrationLauncher.ShowRegistrationDialog(out cancelled);
            // On cancel nothing is sent and the status is not refreshed.
            if (cancelled)
                return;

            try
            {
                string[] answer = _activationModel.RegisterProduct(FullAUINumber, RegistrationCode, userRegistrationInfo);
                // A null answer is shown as an empty body; otherwise each returned string goes on
                // its own line.
                _messageShower.ShowMessage(Strings.RegistrationSent, string.Join(Environment.NewLine, answer ?? new string[0]));
            }
            catch (Exception ex)
            {
                Log.Error("Product registration failed", ex);
                _messageShower.ShowError(Strings.RegistrationFailed, ex.Message);
            }

            // Runs after a success and after a caught failure alike, so the window re-reads the
            // licence status.
            OnPropertyChanged("StatusText");
        }

        private void OnRequestClose()
        {
            // Copied to a local first, so a handler removed between the check and the call cannot
            // cause a null reference.
            var handler = RequestClose;
            if (handler != null)
                handler();
        }
    }
}
