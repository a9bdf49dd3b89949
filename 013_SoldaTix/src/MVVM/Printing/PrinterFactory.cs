/*
 * Creates a fresh Printer on each call, and a subclass can override it to return a different one.
 */
namespace SoldaTix.MVVM.Printing
{
  public class PrinterFactory
  {
    public virtual Printer CreatePrinter()
    {
      return new Printer();
    }
  }
}
