// Stand-in for the COM interop of the PRIRORIO ADRS6 radio-signals program (not to be had): the
// members the code calls; creating the application reports the program as not registered.
using System;

namespace PRIRORIO.ADRS6
{
    public interface IApplication
    {
        string Name { get; }

        DateTime BuildDate { get; }

        string StationsOnRoute(string xmlRoute, double corridor_width_metres);

        string StationsInExtent(double dNorth, double dSouth, double dEast, double dWest, bool respect_filter);

        string StationsDetails(string xmlStationAddresses);

        void ShowProperties(string address, int hWnd);
    }

    public class ApplicationClass : IApplication
    {
        public ApplicationClass()
        {
            throw NotRegistered.Error("ADRS6");
        }

        public string Name => throw NotRegistered.Error("ADRS6");

        public DateTime BuildDate => throw NotRegistered.Error("ADRS6");

        public string StationsOnRoute(string xmlRoute, double corridor_width_metres) => throw NotRegistered.Error("ADRS6");

        public string StationsInExtent(double dNorth, double dSouth, double dEast, double dWest, bool respect_filter) => throw NotRegistered.Error("ADRS6");

        public string StationsDetails(string xmlStationAddresses) => throw NotRegistered.Error("ADRS6");

        public void ShowProperties(string address, int hWnd) => throw NotRegistered.Error("ADRS6");
    }
}
