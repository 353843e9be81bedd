/*
 * Contract for one alert's identity, priority, status, message and timestamps. Key, Instance,
 * Revision, StandardIdentifier and Definition can be read but not set through the interface.
 */
using Quamero.Data.IHO;
using System;

namespace Drasavo.IO.NMEA.AlarmHandling
{
    public interface IAlert
    {
        string Key { get; }

        string DeviceName { get; set; }
        AlertType Type { get; set; }
        AlertPriority Priority { get; set; }
        string Message { get; set; }
        AlertStatus Status { get; set; }
        DateTime LastUpdate { get; set; }

        string ObjectID { get; set; }
        object Data { get; set; }
        int Instance { get; }
        bool IsCategoryA { get; set; }
        bool IsResetting { get; set; }

        int Revision { get; }

        int SilenceCycleCount { get; set; }

        /// <summary>
        /// No setter is offered here; Escalate is the interface member meant to change it.
        /// </summary>
        int EscalationCounter { get; }
        void Escalate();

        int StandardIdentifier { get; }
        string Definition { get; }
    }
}
