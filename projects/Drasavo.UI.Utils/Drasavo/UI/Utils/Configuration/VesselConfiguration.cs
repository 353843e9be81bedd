/*
 * Holds a vessel's dimensions, conning position, navigation receiver offsets and IMO number, and
 * keeps them in an XML file under a "Vessel" subfolder of a data root. The public constructor
 * builds that folder path, loads the file (writing one from the current values if none exists) and
 * then points OnSave at SaveToFile. Each setter raises PropertyChanged, and the length, beam and
 * IMO setters also copy the value into PlanOverview or MachineInfo. A static flag blocks nested
 * loads, and a sync progress handler reloads the file when it is told the XML config changed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Drasavo.Data.API;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.Data.VoyagePlan;

namespace Drasavo.UI.Utils.Configuration
{
    [Serializable]
    public class VesselConfiguration : AbstractXMLSerialisable, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one flag covers every instance: while any instance is inside LoadFromFile, a
        /// call on this or another instance returns at once without reading.
        /// </summary>
        private static bool isLoadingFromFile = false;

        /// <summary>
        /// Static callback that SaveToFile calls with the full file path once a write has finished.
        /// </summary>
        public static OnSyncFile OnSyncFile { get; set; }
        /// <summary>
        /// Sets nothing, so ConfigFolder stays null and OnSave stays unset; the parameterless route
        /// is what deserialization uses for the temporary instance in ReadFromStream.
        /// </summary>
        internal VesselConfiguration()
        {
        }

        public VesselConfiguration(string rootDataFolder)
        {
            // ConfigFolder must be set before LoadFromFile, because FileName is derived from it on
            // first use.
            ConfigFolder = Path.Combine(rootDataFolder, "Vessel");
            LoadFromFile();
            OnSave = SaveToFile;
        }

        /// <summary>
        /// XmlIgnore on the path, callback and settings members keeps them out of the saved XML, so
        /// only the vessel values are persisted.
        /// </summary>
        [XmlIgnore] public string ConfigFolder { get; internal set; }
        [XmlIgnore] public Action OnSave { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        [XmlIgnore]
        public SavedSettings SettingsCollection
        {
            get;
            set;
        }


        private string fileName = string.Empty;

        [XmlIgnore]
        public string FileName
        {
            get
            {
                // Built once from ConfigFolder and then cached; for example, a root of C:\Data
                // gives C:\Data\Vessel\VesselConfiguration.XML on Windows. If ConfigFolder is
                // null, Path.Combine throws.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = Path.Combine(ConfigFolder, "VesselConfiguration.XML");
                }

                return fileName;
            }
            internal set { fileName = value; }
        }

        private string vesselName;
        /// <summary>
        /// These defaults stay in effect when no file exists, and LoadFromFile then writes them out
        /// as the first saved file.
        /// </summary>
        private double vesselLength = 200;
        private double vesselBeam = 30;
        private double vesselHeight = 20;
        private double vesselDraught = 7;
        private double vesselConningFwdAft;
        private double vesselConningCentre;
        private double primaryNavigationReceiverFwdAft;
        private double primaryNavigationReceiverCentre;
        private double secondaryNavigationReceiverFwdAft;
        private double secondaryNavigationReceiverCentre;
        private string imoNumber;

        public string VesselName
        {
            get { return vesselName; }
            set
            {
                vesselName = value;
                NotifyPropertyChanged("VesselName");
            }
        }

        public double VesselLength
        {
            get { return vesselLength; }
            set
            {
                // The value is copied to PlanOverview.VesselLOA before the field is set, so the
                // two agree by the time listeners are notified.
                PlanOverview.VesselLOA = value;
                vesselLength = value;
                NotifyPropertyChanged("VesselLength");
            }
        }


        public double VesselBeam
        {
            get { return vesselBeam; }
            set
            {
                vesselBeam = value;
                PlanOverview.VesselBeam = value;
                NotifyPropertyChanged("VesselBeam");
            }
        }

        public double VesselDraught
        {
            get { return vesselDraught; }
            set
            {
                // Unlike length and beam, draught is kept only here and is not copied anywhere
                // else.
                vesselDraught = value;
                NotifyPropertyChanged("VesselDraught");
            }
        }

        public double VesselHeight
        {
            get => vesselHeight;
            set
            {
                vesselHeight = value;
                NotifyPropertyChanged("VesselHeight");
            }
        }

        public double VesselConningFwdAft
        {
            get { return vesselConningFwdAft; }
            set
            {
                vesselConningFwdAft = value;
                NotifyPropertyChanged("VesselConningFwdAft");
            }
        }

        public double VesselConningCentre
        {
            get { return vesselConningCentre; }
            set
            {
                vesselConningCentre = value;
                NotifyPropertyChanged("VesselConningCentre");
            }
        }

        public double PrimaryNavigationReceiverFwdAft
        {
            get { return primaryNavigationReceiverFwdAft; }
            set
            {
                primaryNavigationReceiverFwdAft = value;
                NotifyPropertyChanged("PrimaryNavigationReceiverFwdAft");
            }
        }

        public double PrimaryNavigationReceiverCentre
        {
            get { return primaryNavigationReceiverCentre; }
            set
            {
                primaryNavigationReceiverCentre = value;
                NotifyPropertyChanged("PrimaryNavigationReceiverCentre");
            }
        }

        public double SecondaryNavigationReceiverFwdAft
        {
            get { return secondaryNavigationReceiverFwdAft; }
            set
            {
                secondaryNavigationReceiverFwdAft = value;
                NotifyPropertyChanged("SecondaryNavigationReceiverFwdAft");
            }
        }

        public double SecondaryNavigationReceiverCentre
        {
            get { return secondaryNavigationReceiverCentre; }
            set
            {
                secondaryNavigationReceiverCentre = value;
                NotifyPropertyChanged("SecondaryNavigationReceiverCentre");
            }
        }

        public string ImoNumber
        {
            get { return imoNumber; }
            set
            {
                imoNumber = value;
                // The IMO number is also pushed into MachineInfo.IMONumber, so other code that
                // reads it there sees the change.
                MachineInfo.IMONumber = value;
                NotifyPropertyChanged("ImoNumber");
            }
        }


        public void SaveToFile()
        {
            try
            {
                // The Vessel folder may not exist on first run, so it is created before the file
                // is opened.
                if (!Directory.Exists(Path.GetDirectoryName(FileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                }

                // FileMode.Create replaces any existing file, so each save writes the whole
                // configuration rather than appending to it.
                using (FileStream fs = new FileStream(FileName, FileMode.Create))
                {
                    WriteToStream(fs);
                }

                // Sync is notified only after the using block has closed the stream, so the file
                // is complete when the callback reads the path.
                OnSyncFile?.Invoke(FileName);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only UnauthorizedAccessException is handled here; other exceptions, such as an
                // IOException, propagate to the caller.
                var msg = $"Error writing vessel config. ERROR:{ex.Message}";
                new ExceptionHandler(ex, msg);
            }
        }

        public void LoadFromFile()
        {
            if (isLoadingFromFile)
            {
                return;
            }

            // The flag is set before any file access, so a SaveToFile reached from inside the
            // load, or a nested reload, cannot start a second read.
            isLoadingFromFile = true;

            try
            {
                new FileInfo(FileName);

                if (File.Exists(FileName))
                {
                    try
                    {
                        FileStream fs = new FileStream(FileName, FileMode.Open);
                        ReadFromStream(fs);
                        fs.Close();
                    }
                    catch (Exception ex)
                    {
                        new ExceptionHandler(ex);
                    }
                }
                else
                {
                    // When there is no file, the current values (the field defaults for a new
                    // instance) are saved so that a file exists for the next load.
                    SaveToFile();
                }
            }
            finally
            {
                // Resetting the flag in finally means a failed load does not block later loads.
                isLoadingFromFile = false;
            }
        }

        public void QuameroSync_SubscribeToReceiveEvent(object sender, ProgressChangedEventArgs e)
        {
            // Reloads only when the progress state's text is "XMLConfig"; a null UserState throws
            // here instead of being skipped.
            if (e.UserState.ToString() == "XMLConfig")
            {
                LoadFromFile();
            }

        }

        public void DeleteFile()
        {
            // A missing file is not an error, and a failed delete goes to ExceptionHandler instead
            // of propagating.
            if (File.Exists(FileName))
            {
                try
                {
                    File.Delete(FileName);
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        public override void ReadFromStream(Stream fs)
        {
            try
            {
                // The XML is deserialized into a separate instance and its values are copied
                // across, so this instance keeps its ConfigFolder, FileName, OnSave and
                // PropertyChanged subscribers.
                var serializer = new XmlSerializer(typeof(VesselConfiguration));
                VesselConfiguration retVal = ((VesselConfiguration)serializer.Deserialize(fs));

                vesselName = retVal.VesselName;
                vesselLength = retVal.VesselLength;
                vesselBeam = retVal.VesselBeam;
                vesselDraught = retVal.VesselDraught;
                vesselHeight = retVal.VesselHeight;

                vesselConningFwdAft = retVal.VesselConningFwdAft;
                vesselConningCentre = retVal.VesselConningCentre;

                primaryNavigationReceiverFwdAft = retVal.PrimaryNavigationReceiverFwdAft;
                primaryNavigationReceiverCentre = retVal.PrimaryNavigationReceiverCentre;
                secondaryNavigationReceiverFwdAft = retVal.SecondaryNavigationReceiverFwdAft;
                secondaryNavigationReceiverCentre = retVal.SecondaryNavigationReceiverCentre;
                imoNumber = retVal.ImoNumber;
                // The backing fields were written directly, so no per-property events fired; an
                // empty name tells listeners that every property may have changed.
                NotifyPropertyChanged(string.Empty);
            }
            catch (Exception ex)
            {
                var msg = $"Error reading vessel config. ERROR:{ex.Message}";
                new ExceptionHandler(ex, msg);
            }
        }

        /// <summary>
        /// When no name is passed, CallerMemberName supplies the caller's name. Exceptions thrown
        /// by subscribers are caught and sent to ExceptionHandler, so a failing listener does not
        /// break a setter or a load.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName]string info = null)
        {
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "Error saving vessel config");
            }
        }
    }
}
