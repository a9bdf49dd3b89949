namespace ActivationLauncher.RegistrationWindow
{
    /// <summary>
    /// The registration details dialog; its DataContext is the RegistrationInfoWindowViewModel.
    /// </summary>
    public partial class RegistrationInfoWindow
    {
        public RegistrationInfoWindow()
        {
            InitializeComponent();
        }
    }
}
