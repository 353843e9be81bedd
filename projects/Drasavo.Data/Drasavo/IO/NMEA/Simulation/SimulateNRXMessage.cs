/*
 * Turns a navtex text into simulated NRX sentences. Reserved characters are escaped and the
 * sentence count is worked out. A header sentence is then built with code, frequency, UTC time and
 * date, counts, status and the first text slice, and ProcessMsg cuts the rest into continuation
 * sentences. Each sentence gets a checksum from NmeaHelper, is queued in MSgQueue and is copied
 * into SentenceList. SentenceNumber, Msg and the length limits belong to the base
 * SimulateNRXSentence, and both methods advance them, so the header step must run before
 * ProcessMsg.
 */
namespace Drasavo.IO.NMEA.Simulation
{
    using Drasavo.Data.General;
    using Drasavo.IO.NMEA.Instruments;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// NRX messages are only received by own Navi-Radio
    /// </summary>
    public class SimulateNRXMessage : SimulateNRXSentence
    {
        #region VARIABLES
        /// <summary>
        /// Every checksummed sentence in the order built, header first.
        /// </summary>
        public Queue<string> MSgQueue = new Queue<string>();
        public List<SimulateNRXSentence> SentenceList = new List<SimulateNRXSentence>();
        #endregion

        #region CONSTRUCTORS

        public SimulateNRXMessage(string strMsg, NavArea area, NavTextType navtexType, string status)
        {
            // Area, text type and a literal 00, joined through their ToString forms.
            MessageCode = String.Format("{0}{1}00", area, navtexType);
            Status = status;

            char cr = '\u000D';   //Carriage return
            char lf = '\u000A';   //Line feed

            char de = '\u00f8';   //Degree symbol
            char strtsignchr = '$';
            char sumsignchr = '*';
            char commasignchr = ',';
            char upstarsignchr = '!'; //ACK signs
            char backslashsignchr = '\\';
            //CR LF DE $ * , ! \

            //Substitute char values by values in Navtext specification
            //Navtext in IMO only supports $065-090 $097-$122 $040-$041 $043 $045-$057 $063 $032 $010 $013
            //Navtext in IMO does not support $035 $036 $042 $044 $048-$057 $059 $061 $064 !!! $067-070 $097-122 $034 $092
            //!!! However we are only protecting the $x letters since these refer to other NMEA sentences and thus might get erroneous.
            strMsg = strMsg.Replace(cr.ToString(), "\u005E0D");
            strMsg = strMsg.Replace(lf.ToString(), "\u005E0A");
            strMsg = strMsg.Replace(de.ToString(), "\u005EF8");
            strMsg = strMsg.Replace(strtsignchr.ToString(), "\u005E24");
            strMsg = strMsg.Replace(sumsignchr.ToString(), "\u005E2A");
            strMsg = strMsg.Replace(commasignchr.ToString(), "\u005E2C");
            strMsg = strMsg.Replace(upstarsignchr.ToString(), "\u005E21");
            strMsg = strMsg.Replace(backslashsignchr.ToString(), "\u005E5C");

            // Counted after escaping, so each replaced character counts as three; e.g. 'A,B'
            // becomes 'A^2CB', with length 5.
            TotalNumberOfCharachters = strMsg.Length;

            int leftCharachters = TotalNumberOfCharachters - headerSentenceLength;

            if (leftCharachters > 0)
            {
                // The ceiling of leftCharachters over normalSentenceLength, plus one for the
                // header. With headerSentenceLength 40 and normalSentenceLength 60, 150 characters
                // leave 110, and (109/60)+2 gives 3 sentences of 40, 60 and 50 characters. 100
                // characters leave 60, and (59/60)+2 gives 2.
                NumberOfSentences = ((leftCharachters - 1) / normalSentenceLength) + 2;
            }
            else
            {
                // The whole text fits in the header sentence.
                NumberOfSentences = 1;
            }

            // The header step returns the text left after its slice, and ProcessMsg splits that
            // remainder.
            strMsg = ProcessMsgHeaderString(strMsg);
            ProcessMsg(strMsg);
        }

        #endregion

        #region PRIVATE METHODS
        private string ProcessMsgHeaderString(string strMsg)
        {
            string buildString = string.Empty;
            // Incremented before use, so the header takes the number after the starting value.
            SentenceNumber++;

            try
            {
                if (strMsg.Length < headerSentenceLength)
                {
                    // A short text goes whole, since Substring would throw if asked for more
                    // characters than remain.
                    Msg = strMsg;
                }
                else
                {
                    Msg = strMsg.Substring(0, headerSentenceLength);
                }

                // Read once, so the time, day, month and year come from the same instant and
                // cannot straddle midnight.
                DateTime dateTime = DateTime.UtcNow;

                // Build the HEADER NavTex Sentence +NRX,x,y,z,f,t.xx,hhmmss,dd,mm,yyyy,ss,ee,c--c*hh<CR><LF>
                buildString = string.Format("${0}NRX,{1:000},{2:000},{3:00},{4},{5:0},{6},{7:00},{8:00},{9:0000},{10},{11},{12},{13}", TalkerID, NumberOfSentences, SentenceNumber, SequntialID, MessageCode, Frequency, dateTime.ToString("HHmmss"), dateTime.Day, dateTime.Month, dateTime.Year, TotalNumberOfCharachters, TotalNumberOfBadCharachters, Status, Msg);

                // Zero-padded formats such as {1:000} turn 3 into 003; the helper then appends the
                // checksum.
                NmeaHelper helper = new NmeaHelper();
                buildString = helper.AddChecksum(buildString);

                // NMEA ends up holding the last sentence built.
                this.NMEA = buildString;
                MSgQueue.Enqueue(buildString);

                //Save transmitted message parts for screen presentation
                SimulateNRXSentence oSentencePart = new SimulateNRXSentence();
                oSentencePart = new SimulateNRXSentence();
                oSentencePart.TalkerID = TalkerID;
                oSentencePart.NumberOfSentences = NumberOfSentences;
                oSentencePart.SentenceNumber = SentenceNumber;
                oSentencePart.SequntialID = SequntialID;
                oSentencePart.Msg = Msg;
                oSentencePart.NMEA = buildString;
                SentenceList.Add(oSentencePart);

                //Cut sent part off the message
                strMsg = strMsg.Remove(0, Msg.Length);
            }
            catch (Exception exception)
            {
                // The failure goes to ExceptionHandler, and the text is returned as it stood at
                // that point.
                new ExceptionHandler(exception);
            }

            return strMsg;
        }

        private string ProcessMsg(string strMsg)
        {
            string buildString = string.Empty;

            try
            {
                // The loop and the recursive call share SentenceNumber. After the deeper calls
                // return, the condition is tested against the count they reached, so the loop
                // stops once NumberOfSentences is reached or this call's remaining text is empty.
                while (SentenceNumber < NumberOfSentences && strMsg.Length > 0)
                {
                    SentenceNumber++;

                    if (strMsg.Length < normalSentenceLength)
                    {
                        Msg = strMsg;
                    }
                    else
                    {
                        Msg = strMsg.Substring(0, normalSentenceLength);
                    }

                    //Build the Normal NavTex Sentence +NRX,x,y,z,,,,,,hh,c - -c<CR><LF>
                    buildString = string.Format("${0}NRX,{1:000},{2:000},{3:00},,,,,,,,,,{4}", TalkerID, NumberOfSentences, SentenceNumber, SequntialID, Msg);

                    // In the format above, nine empty fields stand where the header has its nine
                    // fields from code to status, so the text stays in the same field position.
                    // SequntialID repeats in every part.
                    NmeaHelper helper = new NmeaHelper();
                    buildString = helper.AddChecksum(buildString);

                    this.NMEA = buildString;
                    MSgQueue.Enqueue(buildString);

                    //Save transmitted message parts for screen presentation
                    SimulateNRXSentence oSentencePart = new SimulateNRXSentence();
                    oSentencePart = new SimulateNRXSentence();
                    oSentencePart.TalkerID = TalkerID;
                    oSentencePart.NumberOfSentences = NumberOfSentences;
                    oSentencePart.SentenceNumber = SentenceNumber;
                    oSentencePart.SequntialID = SequntialID;
                    oSentencePart.Msg = Msg;
                    oSentencePart.NMEA = buildString;
                    SentenceList.Add(oSentencePart);

                    //Cut sent part off the message
                    strMsg = strMsg.Remove(0, Msg.Length);

                    //Perform recursive call to my self until no message is left
                    ProcessMsg(strMsg);
                }
            }
            catch (Exception exception)
            {
                new ExceptionHandler(exception);
            }
            return strMsg;
        }


        #endregion

    }

}
