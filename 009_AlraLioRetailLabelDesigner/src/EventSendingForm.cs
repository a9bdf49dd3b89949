using System.Windows.Forms;

namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// A form that sends notifications to its listeners, like EventSender.
    /// </summary>
    public class EventSendingForm : Form
    {
        public void SendEvent(EventDelegate e)
        {
            if (e != null)
            {
                e();
            }
        }
    }
}
