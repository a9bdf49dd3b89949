/*
 * The virtual factory method lets a subclass return a different IMessageShower for an owner
 * window.
 */
using System.Windows;

namespace SoldaTix.MessageBox
{
    using System.Windows;

    public class MessageBoxShowerFactory
    {
        public virtual IMessageShower CreateMessageBoxShower(Window owner)
        {
            return new MessageBoxShower(owner);
        }
    }
}
