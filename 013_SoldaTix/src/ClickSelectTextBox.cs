namespace SoldaTix
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// TextBox that selects all its text when it gains focus by click, by keyboard or by double
    /// click.
    /// </summary>
    public class ClickSelectTextBox : TextBox
    {
        // Modify the behavior of the TextBox.
        public ClickSelectTextBox ()
        {
            // The final true registers the handler even for events already marked handled.
            AddHandler(PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);

            AddHandler(GotKeyboardFocusEvent,
                new RoutedEventHandler(SelectAllText), true);

            AddHandler(MouseDoubleClickEvent,
                new RoutedEventHandler(SelectAllText), true);
        }

        // This event occurs before the click event.
        static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;
            // The click may land on an inner element of the template, so walk up the visual tree
            // to the owning TextBox.
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                // Marking the first click handled stops it from placing the caret, which would
                // clear the selection made on focus.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and
                    // stop further processing of this click event.
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// what happens when our gotfocus event is hit
        /// </summary>
        /// <param name="sender">WPF object sending the event</param>
        /// <param name="e">some event object</param>
        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used because focus events bubble up from inner elements; only a
            // TextBox source is selected.
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }
    }
}
