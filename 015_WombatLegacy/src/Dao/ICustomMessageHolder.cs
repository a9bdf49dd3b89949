namespace WombatLegacy.Dao
{
    /// <summary>
    /// Custom Message Holder
    /// </summary>
    public interface ICustomMessageHolder
    {
        /// <summary>
        /// has message.
        /// </summary>
        /// <param name="messageID">The message ID.</param>
        /// <returns>True if the message exists; otherwise false</returns>
        bool HasMessage(short messageID);

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <param name="messageID">The message ID.</param>
        /// <returns>The message</returns>
        string GetMessage(short messageID);
    }
}
