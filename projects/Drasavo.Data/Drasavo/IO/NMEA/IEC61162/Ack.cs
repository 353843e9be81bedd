namespace Drasavo.IO.NMEA.IEC61162
{
    /// <summary>
    /// Implements a message with type ACK.
    /// </summary>
    public class Ack : Message
    {
        /// <summary>
        /// Initialises a new instance of the Ack class.
        /// </summary>
        /// <param name="command">Command signature.</param>
        /// <param name="payload">Payload of message.</param>
        public Ack(string command, params byte[] payload)
            : base(ATTN.Ack, Address.AllUnits, command, payload)
        {
        }

        /// <summary>
        /// Checks if message is Ack and with the given id (if id is not specified no check is done on that).
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="id">Message id.</param>
        /// <returns>true if the message is a Ack, has id (if given) and isn't null, false otherwise.</returns>
        public static bool IsCorrect(Message message, string id = null)
        {
            return Message.IsCorrect(message, ATTN.Ack, id);
        }
    }
}
