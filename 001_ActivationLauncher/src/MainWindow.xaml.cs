namespace ActivationLauncher
{
    /// <summary>
    /// The tool's window. Instance is the one window, which the registration dialog hides and
    /// shows again.
    /// </summary>
    public partial class MainWindow
    {
        public static MainWindow Instance { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
        }
    }
}
