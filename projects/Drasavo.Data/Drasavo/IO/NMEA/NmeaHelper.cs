/*
 * Classifies NMEA 0183 lines by the kind of sensor that sent them, and computes and checks their
 * XOR checksums. Classification trims the line and drops anything matching the generic ignore
 * list. It sorts AIS and a few alert sentences by their text, parses the rest with NMEAParser and
 * picks a sensor from the talker and sentence identifiers. AutoDetecNmeaMessagePort then checks
 * the result against the static FoundSensorList, which routers fill with the sensors they serve.
 * That turns a second GNSS into GNSS2 and a sensor already taken into unKnown.
 */
#region Using directives

#region Non CompactFramework
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using NMEA;

#endregion
using Drasavo.Data;
using Drasavo.Data.General;
using Newtonsoft.Json;                              

#endregion

namespace Drasavo.IO.NMEA
{
    public class NmeaHelper
    {

        /// <summary>
        /// Trims newline characters from both ends and skips the first character, the '$' or '!'
        /// start mark. It XORs everything after it and appends '*', two upper-case hex digits and
        /// Environment.NewLine. Example: "$AB" gives 0x41 ^ 0x42 = 0x03, so the result is "$AB*03"
        /// plus a newline. A lone "$" gives "$*00". After trimming the input must hold at least one
        /// character, or Substring throws.
        /// </summary>
        public string AddChecksum(string inStr)
        {
            char[] charactersToCut = Environment.NewLine.ToCharArray();
            string input = inStr.Trim(charactersToCut);

            input = input.Substring(1, input.Length - 1);
            var checksum = GetCheckSum(input);
            var hexString = checksum.ToString("X2");
            // Builds the result from the trimmed copy of inStr.
            return String.Format("{0}*{1}{2}", inStr.Trim(charactersToCut), hexString, Environment.NewLine);
        }

        /// <summary>
        /// Empties the shared FoundSensorList. After this, AutoDetecNmeaMessagePort treats every
        /// sensor as free, including sensors that a running router registered.
        /// </summary>
        public static void ClearSearch()
        {
            FoundSensorList.Clear();
        }

        /// <summary>
        /// Index 2 selects the second GNSS. Every other value, including the default 0, selects
        /// GNSS.
        /// </summary>
        private NmeaSensor GetGPSSensor()
        {
            if (_gnssIndex == 2)
                return NmeaSensor.GNSS2;
            return NmeaSensor.GNSS;
        }

        private int _gnssIndex = 0;
        /// <summary>
        /// Runs the string constructor first, so the lists and ignore entries exist before the GNSS
        /// index is stored.
        /// </summary>
        public NmeaHelper(int gnssIndex, String genericNmeaIgnore = null):this(genericNmeaIgnore)
        {
            _gnssIndex = gnssIndex;
        }
        private List<string> _genericNmeaIgnore;
        /// <summary>
        /// The getter joins the stored entries with commas, or returns an empty string when none
        /// were set. The setter upper-cases the text and splits it on semicolons, spaces and
        /// commas, dropping empty pieces. Example: "gga; rmc,,vtg" becomes GGA, RMC, VTG and reads
        /// back as "GGA,RMC,VTG". Null keeps the current entries, while an empty string leaves an
        /// empty list.
        /// </summary>
        public String GenericNmeaIgnore
        {
            get {
                String result = "";
                if (_genericNmeaIgnore != null)
                {
                    foreach (string s in _genericNmeaIgnore)
                    {
                        if (result.Length > 0) result += ",";
                        result += s;
                    }
                }
                return result;
            }
            set {
                if (value != null)
                {
                    _genericNmeaIgnore = new List<string>();
                    _genericNmeaIgnore.AddRange(value.ToUpper().Split("; ,".ToCharArray(),StringSplitOptions.RemoveEmptyEntries));
                }
            }
        }
        /// <summary>
        /// Builds the per-sensor sentence lists, starts IgnoreList and SupportedDevice empty, and
        /// sends the ignore text through the GenericNmeaIgnore setter so it is split and
        /// upper-cased.
        /// </summary>
        public NmeaHelper(String genericNmeaIgnore = null)
        {
            IgnoreList = new List<string>();

            StringsGNSS = new List<string>();
            StringsGNSS.Add("GLL");
            StringsGNSS.Add("GGA");
            StringsGNSS.Add("GNS");
            StringsGNSS.Add("VTG");
            StringsGNSS.Add("RMC");
            StringsGNSS.Add("DTP");
            StringsGNSS.Add("DTM");

            StringsAIS = new List<string>();
            // AIS entries keep the '!AI' prefix, unlike the three-letter sentence codes in the
            // other lists.
            StringsAIS.Add("!AIVDM");
            StringsAIS.Add("!AIVDO");

            StringsHeading = new List<string>();
            StringsHeading.Add("HDG");
            StringsHeading.Add("HDT");
            StringsHeading.Add("HDM");
            StringsHeading.Add("ROT");
            StringsHeading.Add("THS");

            StringsLog = new List<string>();
            StringsLog.Add("VHW");
            StringsLog.Add("VBW");
            // VTG appears both here and in the GNSS list.
            StringsLog.Add("VTG");

            StringsAnemometer = new List<string>();
            StringsAnemometer.Add("MWD");
            StringsAnemometer.Add("MWV");

            StringsARPA = new List<string>();
            StringsARPA.Add("TTM");
            StringsARPA.Add("TLL");

            StringsEcho = new List<string>();
            StringsEcho.Add("DBS");
            StringsEcho.Add("DBK");
            StringsEcho.Add("DBT");
            StringsEcho.Add("DPT");
            StringsEcho.Add("KPD");

            StringsCAM = new List<string>();
            StringsCAM.Add("ACK"); //Synchronization Acknowledgement Message

            StringsBAM = new List<string>();
            StringsBAM.Add("ACN"); //Acknowledge Alarm
            StringsBAM.Add("HBT"); //Heartbeat Supervision

            StringsINS = new List<string>();
            StringsINS.Add("NSR"); //Navigation Status Report

            StringsNavTex = new List<string>();
            StringsNavTex.Add("NRX");
            StringsNavTex.Add("NRM"); //Text Format (from REC and CCU)

            SupportedDevice = new List<string>();

            GenericNmeaIgnore = genericNmeaIgnore;
        }
        /// <summary>
        /// Starts empty and has a private setter, so entries can only be added through the returned
        /// list.
        /// </summary>
        public List<String> IgnoreList { get; private set; }
        /// <summary>
        /// Matches a header such as "$GPGGA" against IgnoreList by entry length. A 3-character
        /// entry is compared with characters 3 to 5 (the sentence code "GGA"), a 2-character entry
        /// with characters 1 and 2 (the talker "GP"), and a 5-character entry with characters 1 to
        /// 5 ("GPGGA"). Entries of any other length never match. Returns false when the list is
        /// empty or the header is shorter than six characters, so Substring cannot run past its
        /// end.
        /// </summary>
        public Boolean IsInIgnoreList(string messageHeader)
        {
            if (IgnoreList.Count == 0 || messageHeader.Length < 6)
                return false;
            foreach(String s in IgnoreList)
            {
                if (s.Length == 3 && messageHeader.Substring(3, 3) == s)
                    return true;
                if (s.Length == 2 && messageHeader.Substring(1, 2) == s)
                    return true;
                if (s.Length == 5 && messageHeader.Substring(1, 5) == s)
                    return true;
            }
			return false;
        }
        /// <summary>
        /// Classifies the message, then looks it up in the shared FoundSensorList. A GNSS result
        /// becomes GNSS2 when GNSS is already registered. Any result that is already registered
        /// comes back as unKnown. Example: with GNSS and GNSS2 both registered, a "$GPGGA" line
        /// gives GNSS, then GNSS2, then unKnown.
        /// </summary>
        public NmeaSensor AutoDetecNmeaMessagePort(PortMessage msg)
        {
            var result = AutoDetecNmeaMessageType(msg);

            if (result == NmeaSensor.GNSS && NmeaHelper.FoundSensorList.Keys.Contains(NmeaSensor.GNSS))
                result = NmeaSensor.GNSS2;

            if (!NmeaHelper.FoundSensorList.Keys.Contains(result))
                return result;
            return NmeaSensor.unKnown;
        }

        public NmeaSensor AutoDetecNmeaMessageType(PortMessage msg)
        {
            return AutoDetecNmeaMessageType(msg.Message);
        }
        public NmeaSensor AutoDetecNmeaMessageType(string msg)
        {
            NmeaSensor result = NmeaSensor.unKnown;
            #region NMEAParser
            char[] charactersToCut = { '\r', '\n' };
            // Only leading CR and LF are removed; trailing characters are left for the parser.
            msg = msg.TrimStart(charactersToCut);


            // Each ignore entry is matched as an ordinal, case-sensitive substring anywhere in the
            // line. The entries are upper-case, so "GGA" rejects "$GPGGA,..." and also any line
            // that carries "GGA" inside a field.
            if (_genericNmeaIgnore != null)
            {
                foreach (string s in _genericNmeaIgnore)
                    if (msg.Contains(s))
                        return result;
            }
            
            // AIS and the "$EI" alert and heartbeat sentences are decided by text alone, before
            // parsing. The "$EI" ones come back as unKnown.
            if (msg.Contains("!AIVDM"))
                result = NmeaSensor.AIS;
            else if (msg.Contains("!AIVDO"))
                result = NmeaSensor.AIS;
            else if (msg.Contains("$EIALF"))
                result = NmeaSensor.unKnown;
            else if (msg.Contains("$EIALC"))
                result = NmeaSensor.unKnown;
            else if (msg.Contains("$EIARC"))
                result = NmeaSensor.unKnown;
            else if (msg.Contains("$EIHBT"))
                result = NmeaSensor.unKnown;
            else if (msg.Contains("$EIEVE"))
                result = NmeaSensor.unKnown;
            else
            {
                // Any exception from parsing or classification is swallowed, and the result stays
                // unKnown. A null parse result also gives unKnown.
                try
                {
                    var parsedMessage = NMEAParser.Parse(msg);
                    if (parsedMessage != null)
                    {
                        if (parsedMessage is NMEAStandardSentence)
                        {
                            NMEAStandardSentence parsedSentence = (parsedMessage as NMEAStandardSentence);
                            // The talker decides which sentences count. The same sentence can map
                            // differently by talker: VTG from II is a speed log, from GP or IN it
                            // is GNSS, and from any talker not listed here it is unKnown.
                            switch (parsedSentence.TalkerID)
                            {
                                // Satellite talkers map to GNSS or GNSS2 whatever the sentence, so
                                // "$GPGSV" counts as GNSS too.
                                case TalkerIdentifiers.GL:
                                case TalkerIdentifiers.GN:
                                case TalkerIdentifiers.GP:
                                    result = GetGPSSensor();
                                    break;
                                case TalkerIdentifiers.HC:
                                case TalkerIdentifiers.HE:
                                    if (    parsedSentence.SentenceID == SentenceIdentifiers.HDG
                                         || parsedSentence.SentenceID == SentenceIdentifiers.HDM
                                         || parsedSentence.SentenceID == SentenceIdentifiers.ROT
                                         || parsedSentence.SentenceID == SentenceIdentifiers.HDT
                                         || parsedSentence.SentenceID == SentenceIdentifiers.THS)
                                        result = NmeaSensor.Gyro;

                                    break;
                                // The three groups share no sentence, so at most one of the
                                // following ifs changes the result.
                                case TalkerIdentifiers.II:
                                    if (    parsedSentence.SentenceID == SentenceIdentifiers.HDG
                                         || parsedSentence.SentenceID == SentenceIdentifiers.HDM
                                         || parsedSentence.SentenceID == SentenceIdentifiers.ROT
                                         || parsedSentence.SentenceID == SentenceIdentifiers.HDT
                                         || parsedSentence.SentenceID == SentenceIdentifiers.THS)
                                        result = NmeaSensor.Gyro;

                                    if (parsedSentence.SentenceID == SentenceIdentifiers.VHW
                                         || parsedSentence.SentenceID == SentenceIdentifiers.VBW
                                         || parsedSentence.SentenceID == SentenceIdentifiers.VTG)
                                        result = NmeaSensor.SpeedLog;

                                    if (parsedSentence.SentenceID == SentenceIdentifiers.MWD
                                        || parsedSentence.SentenceID == SentenceIdentifiers.MWV)
                                        result = NmeaSensor.Anemometer;

                                    break;
                                case TalkerIdentifiers.TI:
                                    if (parsedSentence.SentenceID == SentenceIdentifiers.ROT)
                                        result = NmeaSensor.Gyro;

                                    break;
                                case TalkerIdentifiers.RA:
                                    if (parsedSentence.SentenceID == SentenceIdentifiers.TTM)
                                        result = NmeaSensor.ARPA;

                                    if (parsedSentence.SentenceID == SentenceIdentifiers.TLL)
                                        result = NmeaSensor.ARPA;

                                    break;
                                case TalkerIdentifiers.VD:
                                case TalkerIdentifiers.VM:
                                case TalkerIdentifiers.VW:
                                    if (parsedSentence.SentenceID == SentenceIdentifiers.VHW
                                        || parsedSentence.SentenceID == SentenceIdentifiers.VBW
                                        || parsedSentence.SentenceID == SentenceIdentifiers.VTG)
                                        result = NmeaSensor.SpeedLog;
                                    break;

                                case TalkerIdentifiers.SD:
                                    if (parsedSentence.SentenceID == SentenceIdentifiers.DPT
                                        || parsedSentence.SentenceID == SentenceIdentifiers.DBS
                                        || parsedSentence.SentenceID == SentenceIdentifiers.DBT
                                        || parsedSentence.SentenceID == SentenceIdentifiers.DBK)
                                        result = NmeaSensor.EchoSounder;
                                    break;

                                // For IN, ROT is not listed and falls to unKnown, while the
                                // default branch below maps ROT to Gyro.
                                case TalkerIdentifiers.IN:
                                    switch (parsedSentence.SentenceID)
                                    {
                                        case SentenceIdentifiers.DTM:
                                        case SentenceIdentifiers.GGA:
                                        case SentenceIdentifiers.GLL:
                                        case SentenceIdentifiers.GNS:
                                        case SentenceIdentifiers.RMC:
                                        case SentenceIdentifiers.VTG:
                                            result = GetGPSSensor();
                                            break;
                                        case SentenceIdentifiers.HDG:
                                        case SentenceIdentifiers.HDM:
                                        case SentenceIdentifiers.HDT:
                                        case SentenceIdentifiers.THS:
                                            result = NmeaSensor.Gyro;
                                            break;
                                        case SentenceIdentifiers.TLL:
                                        case SentenceIdentifiers.TTM:
                                            result = NmeaSensor.ARPA;
                                            break;

                                        case SentenceIdentifiers.DBK:
                                        case SentenceIdentifiers.DBS:
                                        case SentenceIdentifiers.DBT:
                                        case SentenceIdentifiers.DPT:
                                            result = NmeaSensor.EchoSounder;
                                            break;

                                        case SentenceIdentifiers.NRM:
                                        case SentenceIdentifiers.NRX:
                                            result = NmeaSensor.NavTex;
                                            break;

                                        case SentenceIdentifiers.ACK:
                                            result = NmeaSensor.CAM;
                                            break;

                                        case SentenceIdentifiers.ACN:
                                            result = NmeaSensor.BAM;
                                            break;
                                        case SentenceIdentifiers.VHW:
                                        case SentenceIdentifiers.VBW:
                                            result = NmeaSensor.SpeedLog;
                                            break;

                                        default:
                               
                                            result = NmeaSensor.unKnown;
                                            break;
                                    }
                                    break;
                                case TalkerIdentifiers.WI:
                                    if (parsedSentence.SentenceID == SentenceIdentifiers.MWD
                                        || parsedSentence.SentenceID == SentenceIdentifiers.MWV)
                                        result = NmeaSensor.Anemometer;
                                    break;

                                // Talkers not named above are classified by the sentence
                                // identifier alone.
                                default:
                          
                                    switch (parsedSentence.SentenceID)
                                    {
                                        case SentenceIdentifiers.DTM:
                                        case SentenceIdentifiers.GGA:
                                        case SentenceIdentifiers.GLL:
                                        case SentenceIdentifiers.GNS:
                                        case SentenceIdentifiers.RMC:
                                            result = GetGPSSensor();
                                            break;
                                        case SentenceIdentifiers.HDG:
                                        case SentenceIdentifiers.HDM:
                                        case SentenceIdentifiers.HDT:
                                        case SentenceIdentifiers.ROT:
                                        case SentenceIdentifiers.THS:
                                            result = NmeaSensor.Gyro;
                                            break;
                                        case SentenceIdentifiers.TLL:
                                        case SentenceIdentifiers.TTM:
                                            result = NmeaSensor.ARPA;
                                            break;

                                        case SentenceIdentifiers.DBK:
                                        case SentenceIdentifiers.DBS:
                                        case SentenceIdentifiers.DBT:
                                        case SentenceIdentifiers.DPT:
                                            result = NmeaSensor.EchoSounder;
                                            break;

                                        case SentenceIdentifiers.NRM:
                                        case SentenceIdentifiers.NRX:
                                            result = NmeaSensor.NavTex;
                                            break;

                                        case SentenceIdentifiers.ACK:
                                            result = NmeaSensor.CAM;
                                            break;

                                        case SentenceIdentifiers.ACN:
                                            result = NmeaSensor.BAM;
                                            break;
                                        case SentenceIdentifiers.VHW:
                                        case SentenceIdentifiers.VBW:
                                            result = NmeaSensor.SpeedLog;
                                            break;

                                        default:
                               
                                            result = NmeaSensor.unKnown;
                                            break;
                                    }
                                    break;
                            }
                        }

                        // A proprietary sentence whose identifier string is "DPT" counts as an
                        // echo sounder. Standard and proprietary sentences are separate sealed
                        // types, so a standard sentence never reaches this branch.
                        if (parsedMessage is NMEAProprietarySentence && (parsedMessage as NMEAProprietarySentence).SentenceIDString == "DPT")
                        {
                             result = NmeaSensor.EchoSounder;
                        }
                    }
                }
                catch { }
            }
            #endregion
            return result;
        }            
      
        /// <summary>
        /// With isEnabled false, returns true without looking at msg. A null or empty msg gives
        /// false. Otherwise the XOR of the body is compared with the hex digits after '*'.
        /// </summary>
        public Boolean ValidateCheckSum(String msg, Boolean isEnabled = true)
        {
            Boolean status = false;
            if (isEnabled)
            {
                if (!String.IsNullOrEmpty(msg))
                {
                    string fullMessage = msg.Trim(Environment.NewLine.ToCharArray());

                    // Example: "$GPGGA,1,2*4F" splits into "GPGGA,1,2" and "4F". Start marks and
                    // '*' are dropped, and empty pieces are removed.
                    var messageData = fullMessage.Split("!$*".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    try
                    {
                        int checkSum;
                        // Hex digits are parsed with the invariant culture: "4F" gives 79. Digits
                        // that do not parse leave the status false.
                        if (Int32.TryParse(messageData[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out checkSum))
                        {
                            String inputStr = messageData[0];
                            try
                            {
                                status = GetCheckSum(inputStr) == checkSum;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A line without a '*' part gives a single piece, so indexing the second
                        // piece throws. The exception is reported here with the message text, and
                        // false is returned.
                        new ExceptionHandler(ex, "msg=" + msg);
                    }

                }
            }
            else
            {
                status = true;
            }
            return status;
        }

        /// <summary>
        /// XORs the ASCII bytes of source. An empty string gives 0, and Encoding.ASCII encodes any
        /// non-ASCII character as '?' before it is summed. Example: "AB" gives 0x41 ^ 0x42 = 0x03.
        /// </summary>
        public Byte GetCheckSum(String source)
        {
            var checksum = (Byte)0;
            var bytes = Encoding.ASCII.GetBytes(source);
            for (var i = 0; i < bytes.Length; i++)
            {
                checksum ^= bytes[i];
            }
            return checksum;
        }

        /// <summary>
        /// Starts empty.
        /// </summary>
        public List<String> SupportedDevice { get; private set; }

        /// <summary>
        /// These lists hold the sentence codes for each sensor kind. The classification methods
        /// above use their own tables and do not read these lists.
        /// </summary>
        public List<String> StringsGNSS { get; private set; }
        public List<String> StringsHeading { get; private set; }
        public List<String> StringsEcho { get; private set; }
        public List<String> StringsLog { get; private set; }
        public List<String> StringsAnemometer { get; private set; }
        public List<String> StringsARPA { get; private set; }
        public List<String> StringsAIS { get; private set; }
        public List<String> StringsCAM { get; private set; }
        public List<String> StringsBAM { get; private set; }
        public List<String> StringsINS { get; private set; }
        public List<String> StringsNavTex { get; private set; }

        /// <summary>
        /// Static, so it is shared by every helper and router. It is used as a set: each key is
        /// stored with itself as the value.
        /// </summary>
        public static ConcurrentDictionary<NmeaSensor, NmeaSensor> FoundSensorList = new ConcurrentDictionary<NmeaSensor, NmeaSensor>();

    }
}
