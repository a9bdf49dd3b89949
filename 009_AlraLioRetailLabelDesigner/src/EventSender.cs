namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// Base class for the model module
    /// </summary>
    public class EventSender
    {
        /// <summary>
        /// Send the notifications to the listeners (People who have
        /// registered for the event).
        /// </summary>
        /// <param name="e"> the event to be sent </param>
        public void SendEvent (EventDelegate e)
        {
            // A null delegate means nobody subscribed, so sending is skipped instead of throwing.
            if (e != null)
            {
                // Listeners run synchronously on the caller's thread, in subscription order.
                e();
            }
        }
    }
}
