namespace ActivationLauncher.ManualActivation
{
    /// <summary>
    /// The telephone activation part of the main window; its DataContext is the
    /// ManualActivationViewModel.
    /// </summary>
    public partial class ManualActivationView
    {
        public ManualActivationView()
        {
            InitializeComponent();
        }
    }
}
