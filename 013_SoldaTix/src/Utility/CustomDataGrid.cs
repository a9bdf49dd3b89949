/*
 * WPF DataGrid whose Paste command writes clipboard values down one fixed column, starting at the
 * row of the current cell. The static constructor binds Paste once for the whole class, and the
 * static handlers forward to virtual instance methods that subclasses can override. Paste is
 * always enabled. Any exception in the paste path is logged at Info level and swallowed, so cells
 * written before the failure keep their new values.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;

namespace SoldaTix.Utility
{
    public class CustomDataGrid : DataGrid
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CustomDataGrid));

        static CustomDataGrid()
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(CustomDataGrid),
                new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            try
            {
                ((CustomDataGrid)target).OnCanExecutePaste(args);
            }
            catch(Exception)
            {
                Log.Info("OnCanExecutePaste: Exception caught when pasting text in a grid...");
            }

        }

        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            try
            {
                ((CustomDataGrid)target).OnExecutedPaste(args);
            }
            catch (Exception)
            {
                Log.Info("OnExecutedPaste: Exception caught when pasting text in a grid...");
            }
        }

        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs args)
        {
            try
            {
                var cbValues = ClipboardHelper.ParseClipboardData();
                if (cbValues == null) return;
                if (cbValues.Count < 1) return;

                // The target is the column at display index 4, the fifth column shown, whatever
                // its header.
                var column = ColumnFromDisplayIndex(4);
                var index = -1;
                // Finds the current row by reference; if the current cell's item is not in Items,
                // index stays -1 and nothing is pasted.
                for (var i = 0; i < this.Items.Count; i++)
                {
                    if (this.Items[i] == CurrentCell.Item)
                    {
                        index = i;
                        break;
                    }
                }

                // index should never be negative one, but...
                if (index == -1) return;

                // make sure there are enough rows still in the grid
                //   no circular buffer, which would require removing excess rows...
                if ((index + cbValues.Count) > this.Items.Count) return;

                // Every value has a row by now. With the current row at index 8 in a 10-row grid,
                // 2 values fit (8 + 2 = 10), while 3 would have been rejected above.
                for (var i = 0; i < cbValues.Count; i++)
                {
                    // Only the first cell of each parsed clipboard row is used; any further
                    // columns are ignored.
                    var cbValue = cbValues[i][0];
                    // The column applies the value to that row's item.
                    column.OnPastingCellClipboardContent(this.Items[i + index], cbValue);
                }
            }
            catch (Exception)
            {
                Log.Info("OnExecutedPaste 2: Exception caught when pasting text in a grid...");
            }
        }

    }
}
