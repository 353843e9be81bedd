/*
 * Wires an InstrumentPanel to its data services. It deploys and creates the NMEA database manager
 * with its track log replay manager, then builds a QuameroSync over that database and the panel's
 * ENC database. It also points InstrumentPanel's static callbacks at VoyagePlan's static methods.
 * BindInstrumentsPanel runs the two panel-specific binders in dependency order;
 * BindVoyagePlanToInstrumentsPanel touches only static members and needs no panel.
 */
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.Data.VoyagePlan;

namespace Drasavo.UI.Utils.HelperClasses
{
    public static class BindingHelper
    {
        /// <summary>
        /// Order matters: BindQuameroSync reads the NmeaDBManager set by BindNMEA_DBManager.
        /// </summary>
        public static void BindInstrumentsPanel( InstrumentPanel instrumentPanel )
        {
            BindNMEA_DBManager( instrumentPanel );
            BindQuameroSync( instrumentPanel );
        }
 
        public static void BindVoyagePlanToInstrumentsPanel()
        {        
            // These are static assignments, so they apply to every InstrumentPanel, and a later
            // call replaces them.
            InstrumentPanel.OnGetLogbookItem = Drasavo.Data.VoyagePlan.VoyagePlan.GetLastLogBookEntry;
            InstrumentPanel.OnGetCrossTrackZone = Drasavo.Data.VoyagePlan.VoyagePlan.GetCrossTrackZone;
            InstrumentPanel.OnGetAnchorPosition = Drasavo.Data.VoyagePlan.VoyagePlan.GetAnchorPosition;
            InstrumentPanel.OnGetSelectedRoute = Drasavo.Data.VoyagePlan.VoyagePlan.GetSelectedRoute;
            InstrumentPanel.OnGetMainRoute = Drasavo.Data.VoyagePlan.VoyagePlan.GetMainRoute;
            InstrumentPanel.OnGetRouteTransferHeader = Drasavo.Data.VoyagePlan.VoyagePlan.GetRouteTransferHeader;
            InstrumentPanel.OnGetMarinerObjects = Drasavo.Data.VoyagePlan.VoyagePlan.GetMarinerObjects;

            InstrumentPanel.OnImportRTZFile = Drasavo.Data.VoyagePlan.VoyagePlan.ImportRTZFile;

            InstrumentPanel.GetTargetPath = global::Quamero.Sqlite.NMEA_DBManager.GetTargetPath;
        }

        public static void BindQuameroSync( InstrumentPanel instrumentPanel )
        {
            // The cast requires ENCDBManager to be an AbstractSQLDBManager; any other type throws
            // InvalidCastException here.
            QuameroSync quameroSync = new QuameroSync( instrumentPanel.NmeaDBManager, (AbstractSQLDBManager)instrumentPanel.ENCDBManager, instrumentPanel.RouterConfig );
            instrumentPanel.QuameroSync = quameroSync;
            // These next two steps go through the static InstrumentPanel.TheInstrumentPanel, not
            // the panel passed in.
            InstrumentPanel.TheInstrumentPanel.QuameroSync.ReceivedData += AppConfig.Current.VesselConfig.QuameroSync_SubscribeToReceiveEvent;
            InstrumentPanel.TheInstrumentPanel.QuameroSyncEnabled = AppConfig.Current.ENCSync;  
            // Copies the value just read back from the panel passed in; it equals
            // AppConfig.Current.ENCSync only when that panel is
            // InstrumentPanel.TheInstrumentPanel.
            quameroSync.AutomaticFileTransferEnabled = instrumentPanel.QuameroSyncEnabled;
        }

        private static void BindNMEA_DBManager( InstrumentPanel instrumentPanel )
        {
            // Deploy runs against the volume's root folder before the manager is opened on its
            // database folder.
            global::Quamero.Sqlite.NMEA_DBManager.Deploy( instrumentPanel.ENCDBManager.VolumeLoader.RootFolder, false );
            
            global::Quamero.Sqlite.NMEA_DBManager thedb = new global::Quamero.Sqlite.NMEA_DBManager( instrumentPanel.ENCDBManager.VolumeLoader.DatabaseFolder );
            instrumentPanel.NmeaDBManager = thedb;

            // The replay manager shares the same NMEA database instance that the panel holds.
            global::Quamero.Sqlite.TrackLogReplayManager tlR = new global::Quamero.Sqlite.TrackLogReplayManager( thedb, 6000 );
            instrumentPanel.TrackLogReplayManager = tlR;
        }
    }
}
