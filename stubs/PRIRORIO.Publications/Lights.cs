// Stand-in for the COM interop of the PRIRORIO Lights (ADLL) program (not to be had): the members the
// code calls; creating the application reports the program as not registered.
using System;

namespace PRIRORIO.Lights
{
    public interface IApplication
    {
        string Name { get; }

        DateTime BuildDate { get; }

        string LightsOnRoute(string xmlRoute, double corridor_width_metres);

        string LightsInExtent(double dNorth, double dSouth, double dEast, double dWest, bool respect_filter);

        string LightsDetails(string xmlLightNumbers);

        void ShowProperties(string address, int hWnd);
    }

    public class ApplicationClass : IApplication
    {
        public ApplicationClass()
        {
            throw NotRegistered.Error("Lights");
        }

        public string Name => throw NotRegistered.Error("Lights");

        public DateTime BuildDate => throw NotRegistered.Error("Lights");

        public string LightsOnRoute(string xmlRoute, double corridor_width_metres) => throw NotRegistered.Error("Lights");

        public string LightsInExtent(double dNorth, double dSouth, double dEast, double dWest, bool respect_filter) => throw NotRegistered.Error("Lights");

        public string LightsDetails(string xmlLightNumbers) => throw NotRegistered.Error("Lights");

        public void ShowProperties(string address, int hWnd) => throw NotRegistered.Error("Lights");
    }
}
