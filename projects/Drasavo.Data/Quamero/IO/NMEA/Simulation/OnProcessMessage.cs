namespace Quamero.IO.NMEA.Simulation
{
    /// <summary>
    /// Hands the text of received or sent simulator messages to the UI.
    /// </summary>
    public delegate void OnProcessMessage(string text);
}
