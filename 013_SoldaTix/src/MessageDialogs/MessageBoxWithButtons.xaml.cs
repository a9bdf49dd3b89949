using System.Windows;

namespace SoldaTix.MessageDialogs
{
    /// <summary>
    /// Interaction logic for MessageBoxWithButtons.xaml
    /// </summary>
    public partial class MessageBoxWithButtons
    {
        /// <summary>
        /// Loads the XAML layout; buttons, icon canvases and message text are filled by callers.
        /// </summary>
        public MessageBoxWithButtons()
        {
            InitializeComponent();
        }
    }
}
