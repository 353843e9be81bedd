namespace Drasavo.IO.NMEA.AlarmHandling
{

    /// <summary>
    /// Message Part
    /// </summary>
    public class MessagePart
    {
        /// <summary>
        /// Parts Constructor 
        /// </summary>
        /// <param name="msg">message</param>
        /// <param name="sentenceCount">Sentence count</param>
        /// <param name="part">Part number</param>
        /// <param name="code">Code of Message</param>
        public MessagePart( string msg, int sentenceCount, int part, int code)
        {
            // One piece of a message that is split across several sentences; Part is this piece's
            // number out of SentenceCount, and GroupCode ties the pieces of one message together.
            this.Message = msg;
            this.SentenceCount = sentenceCount;
            this.Part = part;
            this.GroupCode = code;
        }

        /// <summary>
        ///  Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Count
        /// </summary>
        public int SentenceCount { get; set; }

        /// <summary>
        /// Parts Number
        /// </summary>
        public int Part { get; set; }
            
        /// <summary>
        /// Group Code
        /// </summary>
        public int GroupCode { get; set; }
        
    }
}
