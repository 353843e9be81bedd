namespace Drasavo.IO.NMEA.IEC61162
{
    /// <summary>
    /// Implements a message with type !COM.
    /// </summary>
    public class Command : Message
    {
        /// <summary>
        /// Initialises a new instance of the Command class.
        /// </summary>
        /// <param name="command">Command signature.</param>
        /// <param name="payload">Payload of message.</param>
        public Command(string command, params byte[] payload)
            : base(ATTN.Command, Address.AllUnits, command, payload)
        {
        }

        /// <summary>
        /// Checks if message is Command and with the given id (if id is not specified no check is done on that).
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="id">Message id.</param>
        /// <returns>true if the message is a Command, has id (if given) and isn't null, false otherwise.</returns>
        public static bool IsCorrect(Message message, string id = null)
        {
            return Message.IsCorrect(message, ATTN.Command, id);
        }

        /// <summary>
        /// Initialises a new instance of the Command class based on existing one.
        /// </summary>
        /// <param name="raw">Existing Command to copy.</param>
        protected Command(Message raw)
            : base(raw)
        {
        }
    }

}
