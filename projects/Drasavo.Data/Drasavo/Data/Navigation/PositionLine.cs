/*
 * A manually plotted navigation line between two geographic positions, whose range, bearing and
 * text description are worked out on demand from its endpoints, plot type and time stamp. Each
 * setter raises PropertyChanged for the affected properties and then calls the owning collection's
 * OnUpdate callback, so bound views and the collection both hear about every change. Derived
 * values carry XmlIgnore and are recomputed on each read rather than stored. When speed and run
 * time are both positive, RunLine builds a new line shifted along the course over ground, and
 * Description appends its run details.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Drasavo.Data.Navigation
{
    [Serializable]
    public class PositionLine : INotifyPropertyChanged
    {
        private ManualPlot plotType;
        private GeogPosition from;
        private GeogPosition to;
        private DateTime timeStamp;
        private string note;
        private double cog;
        private double sog;
        private double run;

        public PositionLine() { }
        /// <summary>
        /// Passing the collection lets NotifyObservers reach its OnUpdate callback; the
        /// parameterless constructor leaves it null, so only PropertyChanged subscribers hear of
        /// changes.
        /// </summary>
        public PositionLine(PositionLineCollection collection)
        {
            PositionLineCollection = collection;
        }
        public ManualPlot PlotType
        {
            set
            {
                // Each NotifyPropertyChanged call also fires the collection's OnUpdate, so setting
                // this property triggers that callback three times.
                plotType = value;
                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");
                NotifyPropertyChanged("Description");
            }
            get { return plotType; }
        }
        public GeogPosition From
        {
            set
            {
                from = value;
                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");
                NotifyPropertyChanged("Description");
            }
            get { return from; }
        }
        public GeogPosition To
        {
            set
            {
                to = value;
                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");
                NotifyPropertyChanged("Description");
            }
            get { return to; }
        }
        public DateTime TimeStamp
        {
            set
            {
                timeStamp = value;
                NotifyPropertyChanged("TimeStamp");
                NotifyPropertyChanged("Description");
            }
            get { return timeStamp; }
        }
        public string Note
        {
            set
            {
                note = value;
                NotifyPropertyChanged("Note");
            }
            get { return note; }
        }
        public double CoG
        {
            set
            {
                cog = value;
                NotifyPropertyChanged("CoG");
            }
            get { return cog; }
        }
        public double SoG
        {
            set
            {
                sog = value;
                NotifyPropertyChanged("SoG");
            }
            get { return sog; }
        }
        public double RunTime
        {
            set
            {
                run = value;
                NotifyPropertyChanged("RunTime");
            }
            get { return run; }
        }
        [XmlIgnore]
        public double Range
        {
            get
            {
                // Range is 0 when either endpoint is missing; Description treats the result as
                // nautical miles.
                if (From != null && to != null)
                {
                    return From.RLDistTo(To);
                }
                return 0;
            }
        }
        [XmlIgnore]
        public double Bearing
        {
            get
            {
                if (From != null && to != null)
                {
                    return From.RLCourseTo(To);
                }
                return 0;
            }
        }
        [XmlIgnore]
        public double ReverseBearing
        {
            get
            {
                // Example: Bearing 90 gives -90, then 270; Bearing 180 gives 0, which the <= test
                // turns into 360; Bearing 200 gives 20; with no endpoints Bearing is 0, giving
                // 180.
                var rb = Bearing - 180;
                if (rb <= 0)
                {
                    rb += 360;
                }

                return rb;

            }
        }


        [XmlIgnore]
        public string Description
        {
            get
            {
                var desc = string.Empty;
                // This local shadows the note field and holds the Note text already prefixed with
                // "from", or stays empty.
                var note = string.Empty;
                if (string.IsNullOrEmpty(Note) == false)
                {
                    note = string.Format("from {0}", Note);
                }

                // A plot type not listed here leaves the description empty apart from any run
                // details.
                switch (PlotType)
                {
                case ManualPlot.RngBrg:
                    // Ranges under one nautical mile are shown in metres: 0.5 NM becomes 0.5 times
                    // METERSinNAUTICALMILE, printed to one decimal place.
                    if (Range < 1)
                    {
                        desc = string.Format("Range {0:0.0}{3} and Bearing {1:000.0}{4} at {2} {5}.", Range * GeogPosition.METERSinNAUTICALMILE, Bearing, timeStamp.ToString("dd-MMM-yyyy HH:mm:ss"), "m", "° (true)", note);
                    }
                    else
                    {
                        desc = string.Format("Range {0:0.0}{3} and Bearing {1:000.0}{4} at {2} {5}.", Range, Bearing, timeStamp.ToString("dd-MMM-yyyy HH:mm:ss"), "NM", "° (true)", note);
                    }
                    break;
                case ManualPlot.Range:
                    if (Range < 1)
                    {
                        desc = string.Format("Range {0:0.0}{2} at {1} {3}.", Range * GeogPosition.METERSinNAUTICALMILE, timeStamp.ToString("dd-MMM-yyyy HH:mm:ss"), "m", note);
                    }
                    else
                    {
                        desc = string.Format("Range {0:0.0}{2} at {1} {3}.", Range, timeStamp.ToString("dd-MMM-yyyy HH:mm:ss"), "NM", note);
                    }
                    break;
                case ManualPlot.Bearing:
                    // The bearing-only text puts the note before the time and uses the short "°T"
                    // suffix.
                    desc = string.Format("Bearing {0:000.0}{2} taken {3} at {1}.", Bearing, timeStamp.ToString("dd-MMM-yyyy HH:mm:ss"), "°T", note);

                    break;
                }
                // RunLine builds a fresh object on every read; here it only tests whether SoG and
                // RunTime are both positive.
                if (RunLine != null)
                {
                    desc += Environment.NewLine;
                    // RunTime is labelled in minutes, matching how RunLine converts it.
                    desc += string.Format("Run time = {0}{1} COG = {2}{3} SOG= {4}{5}", RunTime, "m", CoG, "°T", SoG, "kn");
                }

                return desc;
            }
        }
        [XmlIgnore]
        public bool IsRunLine { get; set; }
        [XmlIgnore]
        public PositionLine RunLine
        {
            get
            {
                PositionLine run = null;
                if (SoG > 0 && RunTime > 0)
                {
                    // Speed in knots times minutes divided by 60 gives nautical miles: 6 kn for 30
                    // minutes is 3 NM.
                    var dist = SoG * RunTime / 60;
                    // The run line has no collection attached, so its own setters reach only its
                    // PropertyChanged subscribers.
                    run = new PositionLine();
                    run.PlotType = PlotType;
                    run.IsRunLine = true;

                    // Both endpoints move the same distance along CoG, so the run line keeps the
                    // original line's range and bearing.
                    run.From = GeogPosition.RLDestination(from, CoG, dist);
                    run.To = GeogPosition.RLDestination(to, CoG, dist);
                    // The run line's time is the original time advanced by the run time, in
                    // minutes.
                    run.TimeStamp = TimeStamp.AddMinutes(RunTime);
                }
                return run;
            }
        }
        [XmlIgnore]
        public PositionLineCollection PositionLineCollection { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
            // The collection is told of the change whether or not anyone subscribes to
            // PropertyChanged.
            NotifyObservers();
        }

        internal void NotifyObservers()
        {
            // Nothing happens when the line belongs to no collection or the collection has no
            // OnUpdate callback.
            if (PositionLineCollection != null && PositionLineCollection.OnUpdate != null)
            {
                PositionLineCollection.OnUpdate();
            }
        }
    }
}
