/*
 * Code-behind for the busy overlay control; it only loads its markup.
 */
using System.Windows.Controls;

namespace SoldaTix.BusyIndicator
{
    public partial class BusyUserControl : UserControl
    {
        public BusyUserControl()
        {
            InitializeComponent();
        }
    }
}
