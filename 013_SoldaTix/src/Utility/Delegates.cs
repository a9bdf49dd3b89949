namespace SoldaTix.Utility
{
    public delegate void GenericEventHandler();

    public delegate void GenericEventWithIntHandler(int value);

    public delegate void GenericEventWithStringHandler(string value);

    public static class GenericEventExtensions
    {
        /// <summary>
        /// Raises the event when it has subscribers; a null handler does nothing.
        /// </summary>
        public static void FireEvent(this GenericEventWithIntHandler handler, int value)
        {
            var h = handler;
            if (h != null) h(value);
        }

        public static void FireEvent(this GenericEventWithStringHandler handler, string value)
        {
            var h = handler;
            if (h != null) h(value);
        }
    }

    /// <summary>
    /// Lets a long operation on another thread be cancelled.
    /// </summary>
    public interface ICancelable
    {
        bool ThreadCancelled { get; set; }
    }

    public class Cancelable : ICancelable
    {
        private volatile bool _threadCancelled;

        public bool ThreadCancelled
        {
            get { return _threadCancelled; }
            set { _threadCancelled = value; }
        }
    }
}
