/*
 * Declares what a caller can ask of the viewer: positioning the chart, drawing or clearing a route
 * corridor underlay, activation and permit queries, catalogue and cell update queries, ingesting
 * files or directories, and registering handlers. ViewerApiClient implements each member as one
 * named-pipe request.
 */
using Drasavo.ADPSDK.ADSD.Common.Models;
using System.Collections.Generic;

namespace Drasavo.ADPSDK.ADSD.Client
{
    public interface IViewerApiClient
    {
        void PositionChart(double topLeftLat, double topLeftLon, double bottomRightLat, double bottomRightLon);

        /// <summary>
        /// Each waypoint is a latitude and longitude pair. Calls made through this interface
        /// default to Medium width and to null colours and opacity.
        /// </summary>
        void DrawRouteCorridorUnderlay(
            (double lat, double lon)[] waypoints,
            UnderlayWidth width = UnderlayWidth.Medium,
            string? dayColour = null,
            string? duskColour = null,
            string? nightColour = null,
            double? opacity = null);

        void ClearRouteCorridorUnderlay();

        byte[] GetActivationRequest(string username, string password);

        void Activate(byte[] activationResponse);

        ActivationState GetActivationState();

        IEnumerable<PermitEntry> GetLatestPermitEntries();

        void Deactivate();

        Catalogue GetExistingCatalogue();

        IEnumerable<UpdateState> GetCellUpdateStates();

        IngestResult IngestFile(string filepath);

        IngestResult IngestDirectory(string directory);

        void RegisterHandler(string handlerType, string processName, string programPath);

        void ResetToDefaultHandler(string handlerType);
    }
}
