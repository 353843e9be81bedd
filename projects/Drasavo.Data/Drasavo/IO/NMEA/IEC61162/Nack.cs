namespace Drasavo.IO.NMEA.IEC61162
{
    /// <summary>
    /// Implements a message with type NACK.
    /// </summary>
    public class Nack : Message
    {
        /// <summary>
        /// Initialises a new instance of the Nack class.
        /// </summary>
        /// <param name="command">Command signature.</param>
        /// <param name="payload">Payload of message.</param>
        public Nack(string command, params byte[] payload)
            : base(ATTN.Nack, Address.AllUnits, command, payload)
        {
        }

        /// <summary>
        /// Checks if message is Nack and with the given id (if id is not specified no check is done on that).
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="id">Message id.</param>
        /// <returns>true if the message is a Nack, has id (if given) and isn't null, false otherwise.</returns>
        public static bool IsCorrect(Message message, string id = null)
        {
            return Message.IsCorrect(message, ATTN.Nack, id);
        }
    }

}
