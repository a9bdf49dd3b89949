/*
 * Shows a modal registration dialog, prefilled with stored user info, while the main window is
 * hidden, and reports whether the user accepted it.
 */
using Activation;
using System.Windows;
using SoldaTix.Diagnostics;

namespace ActivationLauncher.RegistrationWindow {
    public class RegistrationLauncher : IRegistrationLauncher {
        public IUserRegistrationInfo ShowRegistrationDialog(out bool cancelled) {
            UserRegistrationInfo userInfo = UserRegistrationInfo.Load();

            RegistrationInfoWindow regInfoWindow = new RegistrationInfoWindow();

            MainWindow.Instance.Hide();

            RegistrationInfoWindowViewModel viewModel = new RegistrationInfoWindowViewModel(userInfo, () => {
                regInfoWindow.Close();
                MainWindow.Instance.Show();
            });

            regInfoWindow.Owner = MainWindow.Instance;
            regInfoWindow.DataContext = viewModel;

            // ShowDialog blocks until the window closes, so DialogAccepted is read only after the
            // view model's callback has run.
            regInfoWindow.ShowDialog();

            cancelled = !viewModel.DialogAccepted;

            // On acceptance, returns the same loaded object handed to the view model. Otherwise
            // returns null.
            if (viewModel.DialogAccepted) {
                return userInfo;
            } else {
                return null;
            }
        }
    }
}
