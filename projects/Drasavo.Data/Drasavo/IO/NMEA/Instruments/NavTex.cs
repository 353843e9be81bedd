/*
 * Represents one NAVTEX message that can be stored as XML and shown on a chart. The first four
 * characters of MessageCode are sliced into area, message type and serial number. Read and
 * retained state live in the Status of the Parent history record and are written back through the
 * receiver's database on every set. MsiList turns the free text into chart objects:
 * ExtractPositions pulls latitude/longitude pairs out of Message with regular expressions, and the
 * result is cached on first access, so later changes to Message or Positions are not reflected in
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.API;
using System.Xml.Serialization;
using Drasavo.Data.Navigation;
using Drasavo.Data.General;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using Drasavo.IO.NMEA.DataModel;

namespace Drasavo.IO.NMEA.Instruments
{
    public class NavTex : AbstractXMLSerialisable
    {
        public NavTex()
        {
        }

        /// <summary>
        /// Cache behind MsiList; null until the first read, then reused for the life of the object.
        /// </summary>
        private List<IMsi> msiList; 

        # region Properties

        public string MessageCode { get; set; }
        public int Frequency { get; set; }
        public DateTime Time { get; set; }
        public string Message { get; set; }
        public GeogPositionCollection Positions { get; set; }

        [XmlIgnore]
        public string TrimmedMessage 
        {
            get
            {
                string t = string.Empty;
                // Keeps the first four non-empty lines of Message, each ended with CRLF whatever
                // its original break, so "A\n\nB" gives "A\r\nB\r\n"; a null Message throws.
                foreach (string str in Message.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l).Take(4))
                {
                    t += str + "\r\n";
                }

                return t;
            } 
        }

        /// <summary>
        /// Counts pieces split on '\n', empty ones included, so a message needs at least 16 line
        /// feeds to count as long.
        /// </summary>
        [XmlIgnore]
        public bool IsLongMessage => Message.Split('\n').Length > 16;

        /// <summary>
        /// Parses the first character of MessageCode as a NavArea name, falling back to A when it
        /// does not parse; a digit parses as the enum's numeric value instead of falling back, and
        /// an empty MessageCode throws from Substring.
        /// </summary>
        [XmlIgnore]
        public NavArea NavArea 
        {
            get
            {
                NavArea area;
                if (!Enum.TryParse<NavArea>(this.MessageCode.Substring(0, 1), out area))
                    return NavArea.A;

                return area; 
            } 
        }

        /// <summary>
        /// Same scheme on the second character of MessageCode, falling back to Z; MessageCode needs
        /// at least two characters.
        /// </summary>
        [XmlIgnore]
        public NavTextType NavTextType 
        {
            get
            {
                NavTextType type;
                if (!Enum.TryParse<NavTextType>(this.MessageCode.Substring(1, 1), out type))
                    return NavTextType.Z;

                return type; 
            } 
        }

        /// <summary>
        /// Characters three and four of MessageCode read as a number, so "AB07" gives 7;
        /// non-numeric text there throws FormatException, and a code shorter than four characters
        /// throws from Substring.
        /// </summary>
        [XmlIgnore]
        public int MessageSerialNumber => Convert.ToInt16(MessageCode.Substring(2, 2));

        /// <summary>
        /// History record that holds this message's status; while it is null, IsRetained and IsRead
        /// read false and setting either does nothing.
        /// </summary>
        [XmlIgnore]
        public IOtherEventHistory Parent { get; set; }

        [XmlIgnore]
        public bool IsRetained 
        {
            get 
            {
                bool return_value = false;
                if (this.Parent != null)
                {
                    return_value = this.Parent.Status == (int)NavTexMessageStatus.Keep;
                }

                return return_value;
            }
            set
            {
                if (this.Parent != null)
                {
                    // Clearing the flag sets Read rather than Unread, so un-retaining never makes
                    // a message unread again; either way the record is saved immediately.
                    if (value)
                        this.Parent.Status = Convert.ToInt32(NavTexMessageStatus.Keep);
                    else
                        this.Parent.Status = Convert.ToInt32(NavTexMessageStatus.Read);

                    InstrumentPanel.TheInstrumentPanel.NavTexReceiver.DB.UpdateOtherEventHistory(this.Parent);
                }
            }
        }

        [XmlIgnore]
        public bool IsRead
        {
            get
            {
                bool return_value = false;
                if (this.Parent != null)
                {
                    // Any status other than Unread counts as read, so a retained (Keep) message is
                    // also read.
                    return_value = (this.Parent.Status != (int)NavTexMessageStatus.Unread);
                }

                return return_value;
            }
            set
            {
                if (this.Parent != null)
                {
                    // Setting false leaves the status alone, but the record is still saved and the
                    // UI refreshed on every set.
                    if (value && this.Parent.Status == (int)NavTexMessageStatus.Unread)
                        this.Parent.Status = Convert.ToInt32(NavTexMessageStatus.Read);

                    InstrumentPanel.TheInstrumentPanel.NavTexReceiver.DB.UpdateOtherEventHistory(this.Parent);
                    InstrumentPanel.TheInstrumentPanel.NavTexReceiver.DoUIUpdate();
                }
            }
        }

        # endregion Properties

        # region Public Methods

        /// <summary>
        /// Deserialises into a temporary NavTex and copies only MessageCode, Frequency, Time and
        /// Message; Positions, Parent and the cached MsiList keep their values. A deserialisation
        /// error goes to ExceptionHandler and leaves all fields unchanged.
        /// </summary>
        public override void ReadFromStream(Stream stream)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(NavTex));
                NavTex j = (NavTex)xs.Deserialize(stream);

                this.MessageCode = j.MessageCode;
                this.Frequency = j.Frequency;
                this.Time = j.Time;
                this.Message = j.Message;
            }
            catch(Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void LoadFromString(string xml)
        {
            // StreamWriter writes UTF-8 by default; the flush pushes its buffer into the stream,
            // and rewinding to 0 lets the deserializer read from the start. Only the MemoryStream
            // is disposed by the using block.
            var stream = new MemoryStream();

            using (stream)
            {
                var writer = new StreamWriter(stream);
                writer.Write(xml);
                writer.Flush();
                stream.Position = 0;

                this.ReadFromStream(stream);
            }
        }

        [XmlIgnore]
        public List<IMsi> MsiList 
        {
            get
            {
                // Built once: positions are extracted from the text only if none are set, then
                // turned into chart objects according to how many there are and whether the text
                // describes a bounded area.
                if (msiList == null)
                {
                    string s = this.Message;

                    msiList = new List<IMsi>();

                    if (this.Positions == null)
                    {
                        this.ExtractPositions();
                    }

                    // A single position becomes one point carrying the full message text.
                    if (this.Positions != null && this.Positions.Count() ==  1)
                    {
                        this.AddPt(this.Positions.FirstOrDefault());
                    }
                    else if (this.Positions != null && this.Positions.Count() > 1 
                        && s.ToLower().Contains("area bounded"))
                    {
                        // Several positions in a text containing "area bounded" (any case) become
                        // one closed polygon; the phrase is already known to be present here, so
                        // IsCLosed is set true.
                        MsiPolyLine line = new MsiPolyLine();
                        line.IsCLosed = (this.Message.ToLower().Contains("area bounded")) ? true : false;
                        if (line.IsCLosed)
                        {
                            // With three or more positions the vertices are copied in order and
                            // the first is appended again to close the ring, so 3 positions give 4
                            // vertices.
                            if (this.Positions.Count() > 2)
                            {
                                foreach (GeogPosition geog in this.Positions)
                                {
                                    line.Positions.Add(geog);
                                }
                                line.Positions.Add(line.Positions.FirstOrDefault());
                            }
                            else
                            {
                                // Exactly two positions are taken as opposite corners of a
                                // latitude/longitude box: corners (10, 20) and (12, 24) give the
                                // ring (10, 20), (10, 24), (12, 24), (12, 20), (10, 20).
                                GeogPosition g1 = this.Positions.FirstOrDefault();
                                GeogPosition g2 = this.Positions.LastOrDefault();

                                GeogPosition g3 = new GeogPosition(g1.Latitude, g2.Longitude);
                                GeogPosition g4 = new GeogPosition(g2.Latitude, g1.Longitude);

                                line.Positions.Add(g1);
                                line.Positions.Add(g3);
                                line.Positions.Add(g2);
                                line.Positions.Add(g4);
                                line.Positions.Add(g1);
                            }
                        }

                        line.Msg = this.Message;
                        msiList.Add(line);
                    }
                    else if (this.Positions != null && this.Positions.Count() > 1)
                    {
                        // Several positions without the bounded-area phrase become separate
                        // points, each with the whole message.
                        foreach(GeogPosition geog in this.Positions)
                            this.AddPt(geog);
                    }
                }

                return msiList;
            }
        }

        # endregion Public Methods

        # region Private Methods

        /// <summary>
        /// Appends a point to msiList, which must already exist; it is only created inside the
        /// MsiList getter.
        /// </summary>
        private void AddPt(GeogPosition postion)
        {
            MsiPoint pt = new MsiPoint();
            pt.Position = postion;
            pt.Msg = this.Message;
            msiList.Add(pt);
        }

        /// <summary>
        /// Builds an open polyline through every entry of Positions in order; both Positions and
        /// msiList must be non-null.
        /// </summary>
        private void AddLine()
        {
            MsiPolyLine line = new MsiPolyLine();
            foreach (GeogPosition geog in this.Positions)
            {
                line.Positions.Add(geog);
            }

            line.Msg = this.Message;
            msiList.Add(line);
        }

        /// <summary>
        /// Scans Message for latitude/longitude pairs and appends each usable one to Positions. The
        /// outer pattern finds a pair such as "50-30.0N 004-15.0W"; the inner pattern splits it
        /// into single coordinates, whose last character gives the hemisphere and whose remaining
        /// text splits into degrees and minutes. That example yields 50 + 30/60 = 50.5 north and
        /// -(4 + 15/60) = -4.25 west. Each call appends, so calling it again adds duplicates.
        /// </summary>
        public void ExtractPositions()
        {
            string s = this.Message;
            string regex = @"(\d+\s?[-|°]?\s?\d+.?\d+?\s?'?[N|E|S|W])";
            string regex2 = @"(\d+\s?[-|°]?\s?\d+.?\d+?\s?'?[N|E|S|W]\s?[-]?\s?\d+\s?[-|°]?\s?\d+.?\d+?\s?'?[N|E|S|W])";
            char[] sep = new char[] { '-', ' ', '°', '\'' };

            try
            {
                Regex r = new Regex(regex2);
                for (Match pairMatch = r.Match(s); pairMatch.Success; pairMatch = pairMatch.NextMatch())
                {
                    foreach (var gCapture in pairMatch.Groups[1].Captures)
                    {
                        string g = gCapture.ToString();

                        double la = 0;
                        double lo = 0;

                        Regex r2 = new Regex(regex);
                        for (Match m = r2.Match(g); m.Success; m = m.NextMatch())
                        {
                            foreach (var capture in m.Groups[1].Captures)
                            {
                                string coordinate = capture.ToString();
                                char cardinal = coordinate.LastOrDefault();
                                // Trimming the trailing hemisphere letter, then splitting on
                                // hyphen, space, degree sign and apostrophe, leaves degrees first
                                // and minutes second.
                                string[] degreesAndMinutes = coordinate.TrimEnd(cardinal).Split(sep, StringSplitOptions.RemoveEmptyEntries);

                                double x;
                                // A piece that does not parse leaves x at 0, which can drop the
                                // whole pair at the zero check below.
                                double.TryParse(degreesAndMinutes[0], NumberStyles.Number, CultureInfo.InvariantCulture, out x);
                                if (degreesAndMinutes.Length > 1)
                                {
                                    double y;
                                    double.TryParse(degreesAndMinutes[1], NumberStyles.Number, CultureInfo.InvariantCulture, out y);
                                    x = x + (y / 60.0);
                                }

                                // If a pair holds two coordinates on the same axis, the later one
                                // wins and the other axis stays 0.
                                if (cardinal == 'N' || cardinal == 'n')
                                {
                                    la = x;
                                }

                                if (cardinal == 'S' || cardinal == 'S')
                                {
                                    la = x * -1;
                                }

                                if (cardinal == 'E' || cardinal == 'e')
                                {
                                    lo = x;
                                }

                                if (cardinal == 'W' || cardinal == 'W')
                                {
                                    lo = x * -1;
                                }
                            }
                        }
                        // A pair is kept only when both latitude and longitude are nonzero, so a
                        // point exactly on the equator or prime meridian is not added.
                        if (la != 0 && lo != 0)
                        {
                            // Positions is created only on the first kept pair, so it stays null
                            // when the text has none, and MsiList then returns an empty list.
                            if (this.Positions == null)
                                this.Positions = new GeogPositionCollection();

                            GeogPosition geog = new GeogPosition(la, lo);
                            this.Positions.Add(geog);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A regex or parsing error is reported and ends the scan; pairs found before it
                // stay in Positions.
                new ExceptionHandler(ex);
            }
        }


        # endregion Private Methods


    }
}
