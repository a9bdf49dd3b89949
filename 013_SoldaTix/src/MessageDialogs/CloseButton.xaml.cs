using System.Windows.Controls;

namespace SoldaTix.MessageDialogs
{
    /// <summary>
    /// Interaction logic for CloseButton.xaml
    /// </summary>
    public partial class CloseButton : UserControl
    {
        /// <summary>
        /// Empty control: its XAML holds only a grid, so this just loads that markup.
        /// </summary>
        public CloseButton()
        {
            InitializeComponent();
        }
    }
}
