/*
 * Wraps one WPF PrintDialog, so the printer and settings picked in ShowDialog are the ones Print
 * later sends a visual to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SoldaTix.MVVM.Printing
{
  public class Printer
  {
    private readonly PrintDialog _printer;

    public Printer()
    {
      _printer = new PrintDialog();
    }

    /// <summary>
    /// Print uses whatever settings this dialog holds, so call this first to let the user choose
    /// them.
    /// </summary>
    public virtual bool? ShowDialog()
    {
      return _printer.ShowDialog();
    }

    public virtual void Print(Visual visual, string description)
    {
      _printer.PrintVisual(visual, description);
    }
  }
}
