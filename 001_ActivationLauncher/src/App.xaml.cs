/*
 * Starts the activation launcher: it reads up to four positional command-line arguments (product
 * code, product name, CBO number and culture), applies the culture, and builds one
 * ActivationModel. That model is shared by the manual-activation view model and the activation
 * view model. Both view models get the same message-box shower, bound to the main window, and both
 * RequestClose events end the process through ExitApplication. A failure during startup is logged,
 * shown in a message box and shuts the application down. Later unhandled dispatcher exceptions are
 * logged, shown with their stack trace and marked handled, so the application keeps running.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Threading;
using ActivationLauncher.ManualActivation;
using log4net.Config;
using log4net;
using ActivationLauncher.Properties;
using System.Globalization;
using System.Threading;
using SoldaTix;
using SoldaTix.MessageBox;
using SoldaTix.Network;
using SoldaTix.Utility;
using SoldaTix.Utility.SingleInstance;
using Activation;

namespace ActivationLauncher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : WpfApplication
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(App));
 
        /// <summary>
        /// ctor
        /// </summary>
        static App()
        {
            // Runs once, when the App type is first used and before ApplicationStartup, so the
            // default Language of every FrameworkElement takes the culture in effect at that
            // moment rather than one passed in args[3].
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            try
            {
                // The culture is set before MainWindow and the view models are created, so text
                // they load while being constructed follows the requested culture; an unknown
                // culture name throws here and ends in the catch below.
                InitializeCulture(e.Args);
                
                // Load the log4net settings from App.config            
                XmlConfigurator.Configure();

                MainWindow mainWindow = new MainWindow();
                var messageBoxShower = new MessageBoxShower(mainWindow);
                var networkVerifier = CreateNetworkVerifier();

                // Arguments are positional: args[0] is the product code, args[1] the product name,
                // args[2] the CBO number and args[3] the culture; each missing one falls back to a
                // default.
                string productCode = GetApplicationProductCode(e);
                string cboNumber = GetCBONumber(e);
                string productName = GetApplicationProductName(e);
                EApplicationType applicationType = GetApplicationType(e);

                var activationModel = new ActivationModel(productCode, productName, cboNumber, applicationType);

                ManualActivationViewModel manualActivationViewModel = new ManualActivationViewModel(activationModel, messageBoxShower);
                manualActivationViewModel.RequestClose += ExitApplication;
                mainWindow.ManualActivationView.DataContext = manualActivationViewModel;

                ActivationViewModel vm = new ActivationViewModel(activationModel, messageBoxShower, networkVerifier);
                vm.RequestClose += ExitApplication;

                //Set the main window data context to the view model
                mainWindow.DataContext = vm;
                mainWindow.Topmost = true;
                mainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                mainWindow.Show();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                System.Windows.MessageBox.Show(ex.Message);
                ExitApplication();
            }
        }

        private static EApplicationType GetApplicationType(StartupEventArgs e)
        {
            // With no arguments the type is Unknown, even though GetApplicationProductCode then
            // supplies WombatProductCode, because that default is not one of the two codes checked
            // below.
            if (e.Args.Length <= 0)
                return EApplicationType.Unknown;

            return GetApplicationType(e.Args[0]);
        }

        private static EApplicationType GetApplicationType(string productCode)
        {
            // Either the versioned or the version-less WombatLab code matches, ignoring case;
            // every other code gives Unknown.
            if(productCode.EqualsIgnoreCase(ActivationStatus.WombatLabProductCode) || productCode.EqualsIgnoreCase(ActivationStatus.WombatLabProductCodeNoVersion))
                return EApplicationType.WombatLab;

            return EApplicationType.Unknown;
        }


        private static string GetApplicationProductName(StartupEventArgs e)
        {
            if (e.Args.Length <= 1)
                return ActivationLauncher.Properties.Strings.DefaultProductName;

            // Underscores become spaces, e.g. Wombat_Lab becomes Wombat Lab, so a multi-word name
            // can be passed as a single argument.
            return e.Args[1].Replace('_', ' ');
        }

        private static string GetApplicationProductCode(StartupEventArgs e)
        {
            return e.Args.Length <= 0 
                ? ActivationStatus.WombatProductCode 
                : e.Args[0];
        }

        private static string GetCBONumber(StartupEventArgs e)
        {
            // A missing CBO number becomes an empty string, not null.
            return e.Args.Length <= 2
                ? ""
                : e.Args[2];
        }

        /// <summary>
        /// Builds the proxy and credentials chain that the network verifier uses; the credentials
        /// model and the proxy-server model each get their own WebProxyWrapper instance.
        /// </summary>
        private static INetworkConnVerifier CreateNetworkVerifier()
        {
            INetworkFactory networkFactory = new NetworkFactory();
            IWebProxyWrapper webProxyWrapper = new WebProxyWrapper();
            INetworkCredentialsModel networkCredentialsModel = new NetworkCredentialsModel(webProxyWrapper);
            ICredentialsDialogShower credentialsDialogShower = new CredentialsDialogShower();
            IProxyServerModel proxyServerModel = new ProxyServerModel(new ProxyPacParser(), new WebProxyWrapper());
            INetworkConnVerifier networkVerifier = new NetworkConnVerifier(networkFactory, networkCredentialsModel, credentialsDialogShower, proxyServerModel);
            Log.Debug("CreateNetworkVerifier created");
            return networkVerifier;
        }

        /// <summary>
        /// Close Application
        /// </summary>
        private static void ExitApplication()
        {
            try
            {
                // Errors from Shutdown are only logged, because this also runs from the startup
                // catch block, where a further throw would escape.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private static void InitializeCulture(IList<string> args)
        {
            // Without a fourth argument the thread's current culture name is applied again, so
            // CurrentCulture and CurrentUICulture end up as the same culture.
            var culture = args.Count > 3 ? args[3] : Thread.CurrentThread.CurrentCulture.Name;
            var cultureInfo = new CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        private void WombatAppDispatcherUnhandledException(
            object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log.Error("DispatcherUnhandledException", e.Exception);
            var msg = e.Exception.Message;
            msg += "\n" + e.Exception.StackTrace;
            System.Windows.MessageBox.Show(msg);
            // Marking the exception handled stops WPF from terminating the application after the
            // message box closes.
            e.Handled = true;
        }
    }
}
