using System.Windows;

namespace SoldaTix.MessageDialogs
{
    /// <summary>
    /// Interaction logic for MessageBoxWithButtons.xaml
    /// </summary>
    public partial class MessageBoxWithButtons
    {
        /// <summary>
        /// Loads the XAML layout; buttons, icon canvases and message text bind to the view model that callers set as DataContext.
        /// </summary>
        public MessageBoxWithButtons()
        {
            InitializeComponent();
        }
    }
}
