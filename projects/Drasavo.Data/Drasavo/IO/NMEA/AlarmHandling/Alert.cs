/*
 * Holds one alert's state while a handler raises, reports and clears it: its identity (Key and a
 * process-wide Instance number), type, priority, status and text, plus two wrapping counters,
 * Revision and EscalationCounter, that advance as the alert is re-reported. StandardIdentifier
 * maps each type and priority pair onto a fixed numeric identifier, and Definition turns that
 * identifier into display text with the device name filled in. The copy constructor builds a
 * follow-up record that keeps the instance number and counters of an existing alert and advances
 * its revision, so the copy reads as a newer revision of the same alert.
 */
using System;
using Quamero.Data.IHO;
using Drasavo.Data.ValueConverters;

namespace Drasavo.IO.NMEA.AlarmHandling
{
    public class Alert : IAlert
    {
        public string Key { get; private set; }
        public string DeviceName { get; set; }
        public AlertType Type { get; set; }
        public AlertStatus Status { get; set; }
        public string Message { get; set; }
        public DateTime LastUpdate { get; set; }
        public IAlertHandler Ack { get; set; }
        public string ObjectID { get; set; }
        public object Data { get; set; }
        public AlertPriority Priority { get; set; }
        public bool NewAlert { get; set; }
        /// <summary>
        /// Assigned from the shared static counter by the key constructor; the copy constructor
        /// reuses the source's number instead of drawing a new one.
        /// </summary>
        public int Instance { get; private set; }
        public bool IsCategoryA { get; set; }
        public DateTime CreatedAt { get; set; }


        /// <summary>
        /// Cycles from 1 to 99: IncrementRevision wraps 99 to 1 rather than reaching 100, and only
        /// ResetRevisionAndEscallationCounters sets it to 0.
        /// </summary>
        private int revision = 1;

        /// <summary>
        /// Shared by every Alert; GetNextInstance increments it before returning it, so the first
        /// alert created gets 10001.
        /// </summary>
        private static int nextInstance = 10000;

        /// <summary>
        /// Every public constructor chains here, so CreatedAt is the UTC construction time, even
        /// for copies.
        /// </summary>
        private Alert()
        {
            CreatedAt = DateTime.UtcNow;
        }


        /// <summary>
        /// New alerts start at Alarm priority with NewAlert set; the handler's object initializers
        /// then overwrite Priority.
        /// </summary>
        public Alert(string key)
            : this()
        {
            Key = key;
            Priority = AlertPriority.Alarm;
            NewAlert = true;
            Instance = GetNextInstance();
        }

        /// <summary>
        /// Copies status and counters but not Message, DeviceName, Data or Ack, which stay at their
        /// defaults; the revision is the source's plus one, so a source revision of 99 gives 1
        /// after the wrap.
        /// </summary>
        public Alert(IAlert alert)
            : this()
        {
            Key = alert.Key;
            Priority = alert.Priority;
            revision = alert.Revision;
            escalationCounter = alert.EscalationCounter;
            IncrementRevision();
            Instance = alert.Instance;
            ObjectID = alert.ObjectID;
            Type = alert.Type;
            Status = alert.Status;
            IsCategoryA = alert.IsCategoryA;
        }

        /// <summary>
        /// Types come in pairs that share identifiers, and any priority other than the one tested
        /// falls to the second value: Datum at Warning gives 3005, while Datum at Alarm or Caution
        /// gives 3006. Types not listed return their own enum value.
        /// </summary>
        public int StandardIdentifier
        {
            get
            {
                switch (Type)
                {
                    case AlertType.ConnectionLost:
                        if (Priority == AlertPriority.Warning)
                            return 3002;
                        return 3003;
                    case AlertType.BackupFail:
                        if (Priority == AlertPriority.Warning)
                            return 3002;
                        return 3003;
                    case AlertType.Datum:
                        if (Priority == AlertPriority.Warning)
                            return 3005;
                        return 3006;
                    case AlertType.CheckSum:
                        if (Priority == AlertPriority.Warning)
                            return 3005;
                        return 3006;
                    case AlertType.InCorrectNMEA:
                        if (Priority == AlertPriority.Warning)
                            return 3005;
                        return 3006;
                    case AlertType.FixQuality:
                        if (Priority == AlertPriority.Warning)
                            return 3012;
                        return 3013;
                    case AlertType.VTG:
                        if (Priority == AlertPriority.Warning)
                            return 3015;
                        return 3016;
                    case AlertType.HDG:
                        if (Priority == AlertPriority.Warning)
                            return 3012;
                        return 3013;
                    // Only PositionFail separates three priorities: Alarm gives 3014, Warning 3015
                    // and anything else 3016.
                    case AlertType.PositionFail:
                        if (Priority == AlertPriority.Alarm)
                            return 3014;
                        if (Priority == AlertPriority.Warning)
                            return 3015;
                        return 3016;
                    case AlertType.XTE:
                        if (Priority == AlertPriority.Alarm)
                            return 3024;
                        return 3025;
                    case AlertType.AnchorWatch:
                        if (Priority == AlertPriority.Alarm)
                            return 3031;
                        return 3032;
                    // UnderKeel, AlterCourse, SystemFail, ROT, VTGLost and CPA ignore priority and
                    // always give one value.
                    case AlertType.UnderKeel:
                        return 3031;
                    case AlertType.SpecialCondition:
                        if (Priority == AlertPriority.Warning)
                            return 3035;
                        return 3036;
                    case AlertType.CrossingNavigationHazard:
                        if (Priority == AlertPriority.Warning)
                            return 3035;
                        return 3036;
                    case AlertType.AlterCourse:
                        return 3038;
                    case AlertType.SleepingExceeded:
                        if (Priority == AlertPriority.Warning)
                            return 3042;
                        return 3043;
                    case AlertType.MaxExceededAIS:
                        if (Priority == AlertPriority.Warning)
                            return 3042;
                        return 3043;
                    case AlertType.MaxExceededARPA:
                        if (Priority == AlertPriority.Warning)
                            return 3042;
                        return 3043;
                    case AlertType.SystemFail:
                        return 3062;
                    case AlertType.ROT:
                        return 3119;
                    case AlertType.VTGLost:
                        return 3119;
                    case AlertType.CPA:
                        return 3044;
                    default:
                        return (int)Type;
                }
            }
        }

        public string Definition
        {
            get
            {
                // The number is cast to the StandardIdentifier enum to look up its display name;
                // when that yields nothing, the alert type's own display name is used instead.
                string toReturn = ValueConverter.EnumToDisplayNameConverter((StandardIdentifier)StandardIdentifier, typeof(string));
                if (string.IsNullOrEmpty(toReturn))
                {
                    toReturn = ValueConverter.EnumToDisplayNameConverter(Type, typeof(string));
                }

                // Each "<>" in the text marks where the device name goes, so every occurrence is
                // replaced with DeviceName.
                toReturn = toReturn.Replace("<>", DeviceName);
                return toReturn;
            }
        }

        private int escalationCounter;

        public int EscalationCounter => escalationCounter;

        /// <summary>
        /// The revision is bumped on each escalation. The counter runs from 1 to 9, where 9 becomes
        /// 10 and is wrapped to 1; after a reset leaves it at -1, the first escalation gives 0.
        /// </summary>
        public void Escalate()
        {
            escalationCounter++;
            IncrementRevision();
            if (escalationCounter > 9)
                escalationCounter = 1;
        }

        public string CategoryText
        {
            get
            {
                if (IsCategoryA)
                    return "A";
                return "B";
            }
        }

        public bool IsResetting { get; set; }

        public int Revision => revision;

        public void IncrementRevision()
        {
            revision++;
            if (revision >= 100)
                revision = 1;
        }

        public int SilenceCycleCount { get; set; }

        private static int GetNextInstance()
        {
            nextInstance++;
            // On reaching 999999 the counter restarts at 10000 and that value is returned, so
            // returned numbers stay within 10000 to 999998.
            if (nextInstance == 999999)
                nextInstance = 10000;
            return nextInstance;
        }

        /// <summary>
        /// Leaves the revision at 0 and escalation at -1, so the next IncrementRevision gives 1 and
        /// the next Escalate gives 0.
        /// </summary>
        public void ResetRevisionAndEscallationCounters()
        {
            revision = 0;
            escalationCounter = -1;
        }

        /// <summary>
        /// True only for Alarm or Warning alerts in Set, Silence or Rectified; the handler's
        /// AcknowledgeAlert checks the same statuses but not the priority.
        /// </summary>
        public bool CanAcknowledge
        {
            get
            {
                return (Priority == AlertPriority.Alarm || Priority == AlertPriority.Warning) && (Status == AlertStatus.Set || Status == AlertStatus.Silence || Status == AlertStatus.Rectified);
            }
        }
    }
}
