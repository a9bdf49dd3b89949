using System;
using System.Windows.Input;
using ActivationLauncher.Properties;
using SoldaTix.MVVM;
using SoldaTix.MessageBox;

namespace ActivationLauncher.ManualActivation
{
    /// <summary>
    /// Activation by telephone: shows the product code and order number to read out, and opens
    /// the licence library's own dialog for the code given back. The tool closes once the library
    /// reports the product licensed.
    /// </summary>
    public class ManualActivationViewModel : ViewModelBase
    {
        private readonly ActivationModel _activationModel;
        private readonly IMessageShower _messageShower;
        private ICommand _activateCommand;

        public event Action RequestClose;

        public ManualActivationViewModel(ActivationModel activationModel, IMessageShower messageShower)
        {
            _activationModel = activationModel;
            _messageShower = messageShower;
        }

        public string ProductCode
        {
            get { return _activationModel.ProductCode; }
        }

        public string CboNumber
        {
            get { return _activationModel.CboNumber; }
        }

        public ICommand ActivateCommand
        {
            get { return _activateCommand ?? (_activateCommand = new RelayCommand(p => OnActivate())); }
        }

        private void OnActivate()
        {
            if (!_activationModel.ActivateManually())
            {
                _messageShower.ShowWarning(Strings.NotActivated);
                return;
            }

            _messageShower.ShowMessage(Strings.StatusActivated);
            var handler = RequestClose;
            if (handler != null)
                handler();
        }
    }
}
