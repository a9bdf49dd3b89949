using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SoldaTix.MessageDialogs
{
    /// <summary>
    /// Two stacked arrows that mark the "more details" toggle of the error message.
    /// </summary>
    public class MoreArrowsPathControl : UserControl
    {
        public MoreArrowsPathControl()
        {
            Content = new Path
            {
                Data = Geometry.Parse("M0,0 L5,5 L10,0 M0,5 L5,10 L10,5"),
                Stroke = Brushes.Gray,
                StrokeThickness = 2,
                Margin = new System.Windows.Thickness(4)
            };
        }
    }
}
