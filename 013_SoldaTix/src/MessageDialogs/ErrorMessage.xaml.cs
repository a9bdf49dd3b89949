/*
 * Modal, topmost error window that shows a message, optional details and an optional error number.
 * The static Show overloads build an instance, hide the parts that have no content and block on
 * ShowDialog. A flag string tracks whether the details panel is expanded, and the More area and
 * the close button run the ShowMeMore and ShowMeLess storyboards according to it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace SoldaTix.MessageDialogs
{
    /// <summary>
    /// Interaction logic for ErrorMessage.xaml
    /// </summary>
    public partial class ErrorMessage
    {
        /// <summary>
        /// "MORE" means the details are collapsed and the next click expands them; "LESS" means
        /// they are expanded.
        /// </summary>
        private string _showMeMoreOrLess = "MORE";
        /// <summary>
        /// Holds the most recently created dialog; each Show call replaces it.
        /// </summary>
        private static ErrorMessage _errorMessage;

        public ErrorMessage(Window mainWindow)
        {
            InitializeComponent();
            MyCloseButton.Click += MyCloseButtonClick;
            MoreButtonGrid.MouseLeftButtonDown += MoreButtonGridMouseLeftButtonDown;
            // Owner is set only when the main window is active, so a dialog raised while the app
            // is in the background has no owner.
            if (mainWindow.IsActive)
            {
                Owner = mainWindow;
            }
        }

        public MessageBoxResult Result { get; set; }

        private void MyCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // If the details are expanded, the collapse storyboard runs and the flag resets before
            // the window closes.
            if (_showMeMoreOrLess == "LESS")
            {
                var sbMore = FindResource("ShowMeLess") as Storyboard;
                sbMore.Begin(this);
                _showMeMoreOrLess = "MORE";
            }

            Close();
        }

        private void MoreButtonGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_showMeMoreOrLess == "MORE")
            {
                var sbAdvanced = FindResource("ShowMeMore") as Storyboard;
                sbAdvanced.Begin(this);
                _showMeMoreOrLess = "LESS";
            }
            else
            {
                var sbBasic = FindResource("ShowMeLess") as Storyboard;
                sbBasic.Begin(this);
                _showMeMoreOrLess = "MORE";
            }
        }

        public static MessageBoxResult Show(Window mainWindow, string title, string message, string details,
            string errorNumber, System.Windows.Forms.MessageBoxButtons buttonOption)
        {
            _errorMessage = new ErrorMessage(mainWindow)
            {
                message = { Text = message },
                details = { Text = details },
                ErrorNumberLabel = { Content = "Error Number: " + errorNumber }
            };

            // Without an error number the label would read only "Error Number: ", so it is hidden.
            if (string.IsNullOrEmpty(errorNumber))
            {
                _errorMessage.ErrorNumberLabel.Visibility = Visibility.Hidden;
            }

            // With no details there is nothing to expand, so the More control is hidden.
            if (string.IsNullOrEmpty(details))
            {
                _errorMessage.MoreButtonGrid.Visibility = Visibility.Hidden;
            }

            _errorMessage.Topmost = true;
            _errorMessage.ShowDialog();
            // ShowDialog blocks until the window closes, and Result is then read from that same
            // instance.
            return _errorMessage.Result;
        }

        public static MessageBoxResult Show(Window mainWindow, string message)
        {
            return Show(mainWindow, string.Empty, message, string.Empty, string.Empty,
                System.Windows.Forms.MessageBoxButtons.OK);
        }

        public static void Show(Window mainWindow, string message, string details)
        {
            Show(mainWindow, string.Empty, message, details, string.Empty, System.Windows.Forms.MessageBoxButtons.OK);
        }

        public static void Show(Window mainWindow, string message, string details, string errorNumber)
        {
            Show(mainWindow, string.Empty, message, details, errorNumber, System.Windows.Forms.MessageBoxButtons.OK);
        }

        /// <summary>
        /// DragMove requires the left mouse button to be down, which this event guarantees; it lets
        /// the user move the window by dragging.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
