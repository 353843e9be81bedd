/*
 * Simulates an own ship and its surrounding targets, and streams the own ship's navigation
 * sentences over an IEC 61162-450 transport. StartSim runs a background loop that advances OwnShip
 * along its course once a second and sends five sentences each pass, until StopSim clears the
 * running flag. RunScenario loads position and motion into OwnShip and starts the Task attached to
 * it. That Task adds targets through the OnAddTargetSimulation callback and may arm timers that
 * change OwnShip's course or speed in small steps. All those timers share one step counter, so
 * RunScenario resets it before a scenario starts.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Simulation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quamero.IO.NMEA.Simulation {
    /// <summary>
    /// Scenario methods and timers act on whatever OwnShip holds at the moment they run, not on the
    /// entry they were built beside, so the object in OwnShip before RunScenario decides which
    /// vessel moves.
    /// </summary>
    public class Simulator {
        /// <summary>
        /// Created afresh by each StartSim call and shut down by StopSim; every sentence is sent
        /// through it, so the send methods need StartSim to have run first or they hit a null
        /// reference.
        /// </summary>
        public IEC61162_450 IEC61162_450 { get; set; }
        /// <summary>
        /// The vessel moved by the StartSim loop and altered by the scenario timers; after
        /// construction it holds the "Scenario2" entry, the last one InitialiseStartupScenarios
        /// assigns.
        /// </summary>
        public TargetSimulation OwnShip { get; set; }
        /// <summary>
        /// Receives each generated target, and its int result is ignored here; AddTargets,
        /// AddPriorityTargets, Scenario1 and Scenario6000 call it without a null check, so it must
        /// be set before they run.
        /// </summary>
        public Func<TargetSimulation, int> OnAddTargetSimulation { get; set; }

        /// <summary>
        /// Starting setups keyed by vessel Name; entries with a Task run a scenario through
        /// RunScenario, and the others carry only a position and motion.
        /// </summary>
        public Dictionary<string, TargetSimulation> StartScenarios = new Dictionary<string, TargetSimulation>();
        public Action OnUpdateui { get; set; }
        /// <summary>
        /// Raised by Scenario1, GNSGreece, GNSNorthSea and Mississippi after their targets are
        /// added.
        /// </summary>
        public Action OnVesselSimChecked { get; set; }

        /// <summary>
        /// Timer for the chained Scenario2 legs; each leg disposes it and replaces it with the next
        /// leg's timer.
        /// </summary>
        System.Threading.Timer scenarioLegTimer;
        /// <summary>
        /// Repeating timer armed by the other scenarios; it keeps firing after its steps are done
        /// until StopSim or RunScenario disposes it.
        /// </summary>
        System.Threading.Timer scenarioLeg1Timer;
        /// <summary>
        /// Tick count for whichever leg is active; callbacks change course or speed only while it
        /// is below their limit, so it must be 0 when each leg begins.
        /// </summary>
        int changeStep;
        /// <summary>
        /// Guards StartSim against running twice, and is the flag the loop polls to stop.
        /// </summary>
        bool isRunning;
        /// <summary>
        /// Lets a loop from an earlier StartSim see that a newer run exists and exit.
        /// </summary>
        int runGeneration;

        public Simulator() {
            InitialiseStartupScenarios();
        }

        /// <summary>
        /// The returned Task completes only when the loop exits, so awaiting it waits for StopSim
        /// or for a newer StartSim.
        /// </summary>
        public async Task StartSim() {
            // A second call while running returns at once instead of opening a second transport
            // and loop.
            if (isRunning)
                return;

            isRunning = true;
            // Captured per run: if StopSim and StartSim follow each other while the old loop
            // sleeps, the counter moves on and the old loop stops at its next check instead of
            // running beside the new one.
            var generation = ++runGeneration;

            IEC61162_450 = new IEC61162_450();
            IEC61162_450.Start();

            await Task.Run(() => {
                while (isRunning && generation == runGeneration) {
                    //Position
                    var distInM = (OwnShip.SOG / 3600d);
                    OwnShip.TimeStamp = DateTime.UtcNow;
                    OwnShip.GeogPosition.GCOffsetBy(OwnShip.COG, distInM);

                    // run sim sleep for a time
                    System.Threading.Thread.Sleep(1000);

                    // Sent after the sleep, so each batch carries the position advanced at the
                    // start of the same pass.
                    Simulate450NAVDMessages();
                }
            });
        }

        /// <summary>
        /// Clearing the flag ends the loop at its next check, which can come up to a second later;
        /// disposing the timers stops any further scenario changes.
        /// </summary>
        public void StopSim() {
            isRunning = false;

            if (scenarioLegTimer != null)
                scenarioLegTimer.Dispose();

            if (scenarioLeg1Timer != null)
                scenarioLeg1Timer.Dispose();

            // Null-conditional because StopSim may run before any StartSim has created the
            // transport.
            IEC61162_450?.ShutDown();
        }

        /// <summary>
        /// Sends the GNS, VTG, THS, VHW and DBT sentences in that order, each wrapped and sent as a
        /// separate message.
        /// </summary>
        public void Simulate450NAVDMessages() {
            Simulate450NAVDMessage(OwnShip.GNSMessage);
            Simulate450NAVDMessage(OwnShip.VTGMessage);
            Simulate450NAVDMessage(OwnShip.THSMessage);
            Simulate450NAVDMessage(OwnShip.VHWMessage);
            Simulate450NAVDMessage(OwnShip.DBTMessage);
        }

        /// <summary>
        /// Wraps one sentence in a tag block addressed to Constants.DestID, sends it on the
        /// router's NAVD channel, and also queues it in OutMessages, so each call both transmits
        /// and records one message.
        /// </summary>
        public void Simulate450NAVDMessage(string navMsg) {
            var tagBlockHelper = new TagBlockHelper();

            var message = tagBlockHelper.SimEncode(navMsg, true, Constants.DestID, "");

            IEC61162_450.Router.NAVD.SendMessage(message);

            IEC61162_450.OutMessages.Enqueue(message);
        }

        /// <summary>
        /// Follows the NAVD path step for step but sends on the router's TGTD channel.
        /// </summary>
        void Simulate450TGTDMessage(string simMessage) {
            var tagBlockHelper = new TagBlockHelper();

            var message = tagBlockHelper.SimEncode(simMessage, true, Constants.DestID, "");

            IEC61162_450.Router.TGTD.SendMessage(message);

            IEC61162_450.OutMessages.Enqueue(message);
        }

        /// <summary>
        /// Writes the given values into the current OwnShip, and starts its scenario Task only if
        /// that Task has never been started.
        /// </summary>
        public void RunScenario(int mmsi, double latitude, double longitude, double cog, double sog, double depth) {
            OwnShip.MMSI = mmsi;
            OwnShip.GeogPosition.Latitude = latitude;
            OwnShip.GeogPosition.Longitude = longitude;
            OwnShip.COG = cog;
            OwnShip.SOG = sog;
            OwnShip.Depth = depth;
            OwnShip.TimeStamp = DateTime.UtcNow;

            // Task.Start throws unless the task is still in the Created state, so a scenario
            // starts at most once and later calls only update OwnShip and the UI. Timers left from
            // an earlier scenario are disposed and the shared counter zeroed so the new legs count
            // from 0.
            if (OwnShip.Task != null && OwnShip.Task.Status == TaskStatus.Created) {
                scenarioLegTimer?.Dispose();
                scenarioLeg1Timer?.Dispose();
                changeStep = 0;
                OwnShip.Task.Start();
            }

            // Runs on every call, whether or not a scenario was started.
            UpdateUI();
        }

        /// <summary>
        /// Does nothing when no handler is set.
        /// </summary>
        public void UpdateUI() {
            if (OnUpdateui != null)
                OnUpdateui();
        }

        /// <summary>
        /// Adds numberToAdd targets within 1 distance unit of OwnShip, each with a random course in
        /// [0,360) and speed in [0,10), using consecutive MMSIs from mmsi upward; a zero or
        /// negative count adds none.
        /// </summary>
        public void AddTargets(int mmsi, int numberToAdd) {
            var random = new System.Random();

            for (var i = 0; i < numberToAdd; i++) {
                var randomDegrees = random.NextDouble() * 360;
                var randomDistNM = random.NextDouble() * 1;

                var newCourse = random.NextDouble() * 360;
                var newSpeed = random.NextDouble() * 10;

                // Bearing first, then distance, measured from OwnShip's position at call time, so
                // the targets cluster around wherever the ship is now.
                var targetPos = OwnShip.GeogPosition.RLDestination(randomDegrees, randomDistNM);
                var newTarget = new TargetSimulation(mmsi, targetPos.Latitude, targetPos.Longitude, newCourse, newSpeed, 0, true);
                // Names restart at "Vessel 0" on each call, so repeated calls give repeated names
                // while the MMSIs keep rising.
                newTarget.Name = $"Vessel {i}";
                OnAddTargetSimulation(newTarget);

                mmsi++;
            }
        }

        /// <summary>
        /// Every entry uses MMSI 100000000, and the dictionary indexer replaces any entry that has
        /// the same Name. OwnShip serves as a scratch variable during the build, which is why it
        /// holds the "Scenario2" entry afterwards.
        /// </summary>
        void InitialiseStartupScenarios() {
            var MMSI = 100000000;
            OwnShip = new TargetSimulation(MMSI, -32.6166, 61.12, 5, 12, 0, false);
            OwnShip.Name = "Underway";
            // The Task wraps Scenario1 but is not started here; RunScenario starts it, and
            // Scenario1 reads OwnShip when it runs.
            OwnShip.Task = new Task(Scenario1);
            StartScenarios[OwnShip.Name] = OwnShip;

            OwnShip = new TargetSimulation(MMSI, -32.6166, 61.12, 5, 12, 0, false);
            OwnShip.Name = "6000";
            OwnShip.Task = new Task(Scenario6000);
            StartScenarios[OwnShip.Name] = OwnShip;

            // Entries built without a Task hold a position and motion only; RunScenario skips the
            // start for them because their Task is null.
            var target = new TargetSimulation(MMSI, 57.1, -2.1, 45, 2, 0, false);
            target.Name = "Aberdeen";
            StartScenarios[target.Name] = target;
            target = new TargetSimulation(MMSI, 36.146, -5.363, 180, 0, 0, false);
            target.Name = "Gibraltar";
            StartScenarios[target.Name] = target;
            target = new TargetSimulation(MMSI, 40.5267, 27.051, 67, 2, 0, false);
            target.Name = "Istanbul";
            StartScenarios[target.Name] = target;
            target = new TargetSimulation(MMSI, -32.53475, 61.3569, 90, 1, 0, false);

            target.Name = "S64 3.6.10.c";
            StartScenarios[target.Name] = target;

            target = new TargetSimulation(MMSI, 39.85, -104.87, 315, 25, 0, false);
            target.Name = "TT5 Standard Ship";
            target.Task = new Task(ScenarioTT5StandardShip);
            StartScenarios[target.Name] = target;

            target = new TargetSimulation(MMSI, 39.85, -104.87, 315, 60, 0, false);
            target.Name = "TT5 HSC";
            target.Task = new Task(ScenarioTT5HSC);
            StartScenarios[target.Name] = target;

            target = new TargetSimulation(MMSI, 37.372, 23.85, 346, 14, 0, false);
            target.Name = "GNS Greece";
            target.Task = new Task(GNSGreece);
            StartScenarios[target.Name] = target;

            target = new TargetSimulation(MMSI, 53.542, 0.175, 85, 4, 0, false);
            target.Name = "GNS North Sea";
            target.Task = new Task(GNSNorthSea);
            StartScenarios[target.Name] = target;

            target = new TargetSimulation(MMSI, 30.11, -90.98, 286, 2, 0, false);
            target.Name = "Mississippi";
            target.Task = new Task(Mississippi);
            StartScenarios[target.Name] = target;

            OwnShip = new TargetSimulation(MMSI, -0.017, -0.017, 1, 24, 0, false);
            OwnShip.Name = "Scenario2";
            OwnShip.Task = new Task(Scenario2);
            StartScenarios[OwnShip.Name] = OwnShip;
        }

        /// <summary>
        /// Adds 6000 targets: three from AddPriorityTargets, then indices 3 to 5999 for 5997 more,
        /// and refreshes the UI once at the end rather than after each add.
        /// </summary>
        void Scenario6000() {
            AddPriorityTargets();

            var random = new System.Random();
            var mmsi = 10000000;
            for (var i = 3; i < 6000; i++) {
                var randomDegrees = random.NextDouble() * 360;
                // A distance of 1 plus [0,10) places these targets between 1 and 11 units out,
                // beyond the 1-unit ring where AddPriorityTargets puts its three.
                var randomDistNM = 1 + random.NextDouble() * 10;

                var newCourse = random.NextDouble() * 360;
                var newSpeed = random.NextDouble() * 2;

                var targetPos = OwnShip.GeogPosition.RLDestination(randomDegrees, randomDistNM);
                var newTarget = new TargetSimulation(mmsi, targetPos.Latitude, targetPos.Longitude, 0, 0, 0, false);
                newTarget.Name = $"Vessel {i}";
                OnAddTargetSimulation(newTarget);
                mmsi++;
            }

            UpdateUI();
        }

        /// <summary>
        /// Places three targets within 1 distance unit of OwnShip, with random course and speed,
        /// true as the final constructor flag, and MMSIs 10000000 to 10000002. They are named
        /// Vessel 0 to 2, which is why Scenario6000 starts its names at 3.
        /// </summary>
        void AddPriorityTargets() {
            var random = new System.Random();
            var mmsi = 10000000;
            for (var i = 0; i < 3; i++) {
                var randomDegrees = random.NextDouble() * 360;
                var randomDistNM = random.NextDouble() * 1;

                var newCourse = random.NextDouble() * 360;
                var newSpeed = random.NextDouble() * 10;

                var targetPos = OwnShip.GeogPosition.RLDestination(randomDegrees, randomDistNM);
                var newTarget = new TargetSimulation(mmsi, targetPos.Latitude, targetPos.Longitude, newCourse, newSpeed, 0, true);
                newTarget.Name = $"Vessel {i}";
                OnAddTargetSimulation(newTarget);

                mmsi++;
            }
        }

        /// <summary>
        /// Adds ten targets at fixed bearings and distances from OwnShip, with MMSIs OwnShip.MMSI +
        /// 1 to + 10; targets 4, 8, 9 and 10 get zero course and speed arguments. It then arms a
        /// timer that lowers OwnShip's SOG.
        /// </summary>
        void ScenarioTT5StandardShip() {
            // Targets are added only when a handler is set, but the UI refresh and the slowdown
            // timer happen either way.
            if (OnAddTargetSimulation != null) {
                var tPos = OwnShip.GeogPosition.RLDestination(288, 4.47);
                var target = new TargetSimulation(OwnShip.MMSI + 1, tPos.Latitude, tPos.Longitude, 45, 20, 0, false);
                target.Name = $"Vessel {1}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(304, 5.1);
                target = new TargetSimulation(OwnShip.MMSI + 2, tPos.Latitude, tPos.Longitude, 45, 30, 0, false);
                target.Name = $"Vessel {2}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(288, 6.71);
                target = new TargetSimulation(OwnShip.MMSI + 3, tPos.Latitude, tPos.Longitude, 45, 40, 0, false);
                target.Name = $"Vessel {3}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(307, 7.07);
                target = new TargetSimulation(OwnShip.MMSI + 4, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {4}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(352, 12);
                target = new TargetSimulation(OwnShip.MMSI + 5, tPos.Latitude, tPos.Longitude, 200, 60, 0, false);
                target.Name = $"Vessel {5}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(315, 11);
                target = new TargetSimulation(OwnShip.MMSI + 6, tPos.Latitude, tPos.Longitude, 225, 20, 0, false);
                target.Name = $"Vessel {6}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(349, 14.4);
                target = new TargetSimulation(OwnShip.MMSI + 7, tPos.Latitude, tPos.Longitude, 190, 40, 0, false);
                target.Name = $"Vessel {7}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(318, 8);
                target = new TargetSimulation(OwnShip.MMSI + 8, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {8}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(318, 9);
                target = new TargetSimulation(OwnShip.MMSI + 9, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {9}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(318, 10);
                target = new TargetSimulation(OwnShip.MMSI + 10, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {10}";
                OnAddTargetSimulation(target);
            }

            UpdateUI();

            // 420000 ms is 7 minutes before the first tick; 20 ticks at 500 ms finish the slowdown
            // 10 seconds later.
            var dueTime = 420000;
            var interval = 500;
            // The state argument binds the OwnShip object present now, so reassigning OwnShip
            // later does not redirect this timer.
            scenarioLeg1Timer = new System.Threading.Timer(StandardShipSlowDown, OwnShip, dueTime, interval);

        }

        /// <summary>
        /// Takes 0.5 off SOG on each of the first 20 ticks, 10 in all, so SOG 25 becomes 15; later
        /// ticks only count up.
        /// </summary>
        void StandardShipSlowDown(object state) {
            if (changeStep < 20)
                ((TargetSimulation)state).SOG = ((TargetSimulation)state).SOG - 0.5;
            changeStep++;
        }

        /// <summary>
        /// Takes 1 off SOG on each of the first 20 ticks, 20 in all; at the 1000 ms interval, SOG
        /// 60 falls to 40 over 20 seconds.
        /// </summary>
        void HSCSlowDown(object state) {
            if (changeStep < 20)
                ((TargetSimulation)state).SOG = ((TargetSimulation)state).SOG - 1;
            changeStep++;
        }

        /// <summary>
        /// Matches the standard-ship layout except that targets 5, 8, 9 and 10 sit at other
        /// bearings and distances, and targets 5 and 7 steer 225. The timer ticks every second and
        /// cuts SOG by 1 per tick.
        /// </summary>
        void ScenarioTT5HSC() {
            if (OnAddTargetSimulation != null) {
                var tPos = OwnShip.GeogPosition.RLDestination(288, 4.47);
                var target = new TargetSimulation(OwnShip.MMSI + 1, tPos.Latitude, tPos.Longitude, 45, 20, 0, false);
                target.Name = $"Vessel {1}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(304, 5.1);
                target = new TargetSimulation(OwnShip.MMSI + 2, tPos.Latitude, tPos.Longitude, 45, 30, 0, false);
                target.Name = $"Vessel {2}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(288, 6.71);
                target = new TargetSimulation(OwnShip.MMSI + 3, tPos.Latitude, tPos.Longitude, 45, 40, 0, false);
                target.Name = $"Vessel {3}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(307, 7.07);
                target = new TargetSimulation(OwnShip.MMSI + 4, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {4}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(357, 12);
                target = new TargetSimulation(OwnShip.MMSI + 5, tPos.Latitude, tPos.Longitude, 225, 60, 0, false);
                target.Name = $"Vessel {5}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(315, 11);
                target = new TargetSimulation(OwnShip.MMSI + 6, tPos.Latitude, tPos.Longitude, 225, 20, 0, false);
                target.Name = $"Vessel {6}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(349, 14.4);
                target = new TargetSimulation(OwnShip.MMSI + 7, tPos.Latitude, tPos.Longitude, 225, 40, 0, false);
                target.Name = $"Vessel {7}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 13);
                target = new TargetSimulation(OwnShip.MMSI + 8, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {8}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 14);
                target = new TargetSimulation(OwnShip.MMSI + 9, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {9}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 15);
                target = new TargetSimulation(OwnShip.MMSI + 10, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {10}";
                OnAddTargetSimulation(target);
            }

            UpdateUI();

            var dueTime = 420000;
            var interval = 1000;
            scenarioLeg1Timer = new System.Threading.Timer(HSCSlowDown, OwnShip, dueTime, interval);

        }

        /// <summary>
        /// Adds five moving targets around OwnShip without a null check on the handler, raises
        /// OnVesselSimChecked, and arms the leg timer.
        /// </summary>
        void Scenario1() {

            var tPos = OwnShip.GeogPosition.RLDestination(349, 5.5);
            var target = new TargetSimulation(OwnShip.MMSI + 1, tPos.Latitude, tPos.Longitude, 190, 7, 0, false);
            target.Name = $"Vessel {1}";
            OnAddTargetSimulation(target);

            tPos = OwnShip.GeogPosition.RLDestination(352, 14);
            target = new TargetSimulation(OwnShip.MMSI + 2, tPos.Latitude, tPos.Longitude, 170, 10, 0, false);
            target.Name = $"Vessel {2}";
            OnAddTargetSimulation(target);

            tPos = OwnShip.GeogPosition.RLDestination(35, 5);
            target = new TargetSimulation(OwnShip.MMSI + 3, tPos.Latitude, tPos.Longitude, 300, 8, 0, false);
            target.Name = $"Vessel {3}";
            OnAddTargetSimulation(target);

            tPos = OwnShip.GeogPosition.RLDestination(60, 2);
            target = new TargetSimulation(OwnShip.MMSI + 4, tPos.Latitude, tPos.Longitude, 330, 18, 0, false);
            target.Name = $"Vessel {4}";
            OnAddTargetSimulation(target);

            tPos = OwnShip.GeogPosition.RLDestination(359, 3.3);
            target = new TargetSimulation(OwnShip.MMSI + 5, tPos.Latitude, tPos.Longitude, 4, 11, 0, false);
            target.Name = $"Vessel {5}";
            OnAddTargetSimulation(target);

            OnVesselSimChecked?.Invoke();

            //start alterations to own ship 30 minutes after scenario start
            var dueTime = 1800000;
            // Twenty ticks at 500 ms spread the turn and slowdown over 10 seconds.
            var interval = 500;
            scenarioLeg1Timer = new System.Threading.Timer(CompleteLeg1, OwnShip, dueTime, interval);
        }

        /// <summary>
        /// Each tick takes 0.25 off SOG and 0.75 off COG, 5 and 15 in total. From COG 5 and SOG 12,
        /// COG reaches -0.25 on the seventh tick and wraps to 359.75, ending at 350 with SOG 7.
        /// </summary>
        void CompleteLeg1(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.SOG = ts.SOG - 0.25;
                ts.COG = ts.COG - 0.75;
                // Only the negative side is wrapped, since a falling course cannot pass 360.
                if (ts.COG < 0)
                    ts.COG = 360 + ts.COG;
            }
            changeStep++;
        }

        /// <summary>
        /// Starts a chain of seven legs. Each leg's timer fires every 2 s and turns OwnShip over 20
        /// ticks (40 s); on the 21st tick it disposes itself, zeroes changeStep and arms the next
        /// leg with its own delay. The net turn over all legs is +175 degrees.
        /// </summary>
        void Scenario2() {
            // 300000 ms is a 5-minute wait before the first turn.
            var dueTime = 300000;
            var interval = 2000;
            scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg1, OwnShip, dueTime, interval);
        }

        /// <summary>
        /// Adds 4.5 per tick, 90 over the leg, so COG 1 becomes 91; the next leg begins after 4
        /// minutes.
        /// </summary>
        void Scenario2CompleteLeg1(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG + 4.5;

                if (ts.COG < 0)
                    ts.COG = 360 + ts.COG;
            }
            else {
                // Disposing inside its own callback stops further ticks, and the counter is zeroed
                // before the next timer exists, so the next leg counts from 0.
                scenarioLegTimer.Dispose();
                changeStep = 0;

                var dueTime = 240000;
                var interval = 2000;
                scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg2, OwnShip, dueTime, interval);
                // Returning here skips the increment, so the fresh counter stays at 0.
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Takes 6.75 per tick, 135 over the leg. From 91, COG passes zero on the 14th tick and
        /// wraps to 356.5, ending at 316; the next leg waits 3 minutes.
        /// </summary>
        void Scenario2CompleteLeg2(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG - 6.75;
                NormaliseCourse(ts);
            }
            else {
                scenarioLegTimer.Dispose();
                changeStep = 0;

                var dueTime = 180000;
                var interval = 2000;
                scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg3, OwnShip, dueTime, interval);
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Takes 4.5 per tick, 90 over the leg, so 316 becomes 226; the next leg waits 3 minutes.
        /// </summary>
        void Scenario2CompleteLeg3(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG - 4.5;
                NormaliseCourse(ts);
            }
            else {
                scenarioLegTimer.Dispose();
                changeStep = 0;

                var dueTime = 180000;
                var interval = 2000;
                scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg4, OwnShip, dueTime, interval);
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Takes another 90 over the leg, so 226 becomes 136; the next leg waits 7 minutes (420000
        /// ms).
        /// </summary>
        void Scenario2CompleteLeg4(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG - 4.5;
                NormaliseCourse(ts);
            }
            else {
                scenarioLegTimer.Dispose();
                changeStep = 0;

                var dueTime = 420000;
                var interval = 2000;
                scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg5, OwnShip, dueTime, interval);
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Adds 6.75 per tick, 135 over the leg, so 136 becomes 271; the next leg waits 3 minutes.
        /// </summary>
        void Scenario2CompleteLeg5(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG + 6.75;
                NormaliseCourse(ts);
            }
            else {
                scenarioLegTimer.Dispose();
                changeStep = 0;

                var dueTime = 180000;
                var interval = 2000;
                scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg6, OwnShip, dueTime, interval);
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Adds 6.5 per tick, 130 over the leg. From 271, COG reaches 362 on the 14th tick and
        /// wraps to 2, ending at 41; the next leg waits 5 minutes.
        /// </summary>
        void Scenario2CompleteLeg6(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG + 6.5;
                NormaliseCourse(ts);
            }
            else {
                scenarioLegTimer.Dispose();
                changeStep = 0;

                var dueTime = 300000;
                var interval = 2000;
                scenarioLegTimer = new System.Threading.Timer(Scenario2CompleteLeg7, OwnShip, dueTime, interval);
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Adds 135 over the last leg, so 41 becomes 176; the 21st tick disposes the timer and ends
        /// the chain without arming another.
        /// </summary>
        void Scenario2CompleteLeg7(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.COG = ts.COG + 6.75;
                NormaliseCourse(ts);
            }
            else {
                scenarioLegTimer.Dispose();
                changeStep = 0;
                return;
            }

            changeStep++;
        }

        /// <summary>
        /// Wraps by one turn on each side, so 365 becomes 5 and -10 becomes 350; exactly 0 or 360
        /// stays as it is, and a value below -360 or above 720 is still out of range after one
        /// pass.
        /// </summary>
        void NormaliseCourse(TargetSimulation ts) {
            if (ts.COG < 0)
                ts.COG = 360 + ts.COG;
            if (ts.COG > 360)
                ts.COG = ts.COG - 360;
        }

        /// <summary>
        /// Each tick adds 0.5 to SOG and 5 to COG, so 20 ticks add 10 to speed and 100 to course;
        /// SOG 4 and COG 85 become 14 and 185.
        /// </summary>
        void GNSNorthAlterCourseAndSpeed(object state) {
            if (changeStep < 20) {
                var ts = (TargetSimulation)state;
                ts.SOG = ts.SOG + 0.5;
                ts.COG = ts.COG + 5;
            }
            changeStep++;
        }

        /// <summary>
        /// Uses the same ten-target layout as the HSC case, then raises OnVesselSimChecked, then
        /// arms a 500 ms timer whose first tick comes 139 minutes (8340000 ms) after the scenario
        /// starts.
        /// </summary>
        void GNSGreece() {
            if (OnAddTargetSimulation != null) {
                var tPos = OwnShip.GeogPosition.RLDestination(288, 4.47);
                var target = new TargetSimulation(OwnShip.MMSI + 1, tPos.Latitude, tPos.Longitude, 45, 20, 0, false);
                target.Name = $"Vessel {1}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(304, 5.1);
                target = new TargetSimulation(OwnShip.MMSI + 2, tPos.Latitude, tPos.Longitude, 45, 30, 0, false);
                target.Name = $"Vessel {2}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(288, 6.71);
                target = new TargetSimulation(OwnShip.MMSI + 3, tPos.Latitude, tPos.Longitude, 45, 40, 0, false);
                target.Name = $"Vessel {3}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(307, 7.07);
                target = new TargetSimulation(OwnShip.MMSI + 4, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {4}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(357, 12);
                target = new TargetSimulation(OwnShip.MMSI + 5, tPos.Latitude, tPos.Longitude, 225, 60, 0, false);
                target.Name = $"Vessel {5}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(315, 11);
                target = new TargetSimulation(OwnShip.MMSI + 6, tPos.Latitude, tPos.Longitude, 225, 20, 0, false);
                target.Name = $"Vessel {6}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(349, 14.4);
                target = new TargetSimulation(OwnShip.MMSI + 7, tPos.Latitude, tPos.Longitude, 225, 40, 0, false);
                target.Name = $"Vessel {7}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 13);
                target = new TargetSimulation(OwnShip.MMSI + 8, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {8}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 14);
                target = new TargetSimulation(OwnShip.MMSI + 9, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {9}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 15);
                target = new TargetSimulation(OwnShip.MMSI + 10, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {10}";
                OnAddTargetSimulation(target);
            }

            OnVesselSimChecked?.Invoke();

            var dueTime = 139 * 60000;  //start alterations to own ship 139 mins after scenario start
            // Twelve changes at 500 ms take 6 seconds.
            var interval = 500;
            scenarioLeg1Timer = new System.Threading.Timer(GreeceAlterCourseAndSpeed, OwnShip, dueTime, interval);
        }

        /// <summary>
        /// Only 12 steps here, each taking 0.5 off SOG and 1 off COG, 6 and 12 in all; SOG 14 and
        /// COG 346 become 8 and 334.
        /// </summary>
        void GreeceAlterCourseAndSpeed(object state) {
            if (changeStep < 12) {
                var ts = (TargetSimulation)state;
                ts.SOG = ts.SOG - 0.5;
                ts.COG = ts.COG - 1;
            }

            changeStep++;
        }

        /// <summary>
        /// Adds the same ten targets as GNSGreece, and its timer's first tick comes 40 minutes in,
        /// calling GNSNorthAlterCourseAndSpeed.
        /// </summary>
        void GNSNorthSea() {
            if (OnAddTargetSimulation != null) {
                var tPos = OwnShip.GeogPosition.RLDestination(288, 4.47);
                var target = new TargetSimulation(OwnShip.MMSI + 1, tPos.Latitude, tPos.Longitude, 45, 20, 0, false);
                target.Name = $"Vessel {1}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(304, 5.1);
                target = new TargetSimulation(OwnShip.MMSI + 2, tPos.Latitude, tPos.Longitude, 45, 30, 0, false);
                target.Name = $"Vessel {2}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(288, 6.71);
                target = new TargetSimulation(OwnShip.MMSI + 3, tPos.Latitude, tPos.Longitude, 45, 40, 0, false);
                target.Name = $"Vessel {3}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(307, 7.07);
                target = new TargetSimulation(OwnShip.MMSI + 4, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {4}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(357, 12);
                target = new TargetSimulation(OwnShip.MMSI + 5, tPos.Latitude, tPos.Longitude, 225, 60, 0, false);
                target.Name = $"Vessel {5}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(315, 11);
                target = new TargetSimulation(OwnShip.MMSI + 6, tPos.Latitude, tPos.Longitude, 225, 20, 0, false);
                target.Name = $"Vessel {6}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(349, 14.4);
                target = new TargetSimulation(OwnShip.MMSI + 7, tPos.Latitude, tPos.Longitude, 225, 40, 0, false);
                target.Name = $"Vessel {7}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 13);
                target = new TargetSimulation(OwnShip.MMSI + 8, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {8}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 14);
                target = new TargetSimulation(OwnShip.MMSI + 9, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {9}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 15);
                target = new TargetSimulation(OwnShip.MMSI + 10, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {10}";
                OnAddTargetSimulation(target);
            }

            OnVesselSimChecked?.Invoke();

            var dueTime = 40 * 60000;  //start alterations to own ship 40 mins after scenario start
            var interval = 500;
            scenarioLeg1Timer = new System.Threading.Timer(GNSNorthAlterCourseAndSpeed, OwnShip, dueTime, interval);
        }

        /// <summary>
        /// Adds the same ten targets as the GNS scenarios and marks the first five Priority; it
        /// arms no timer, so this scenario never alters OwnShip's motion.
        /// </summary>
        void Mississippi() {
            if (OnAddTargetSimulation != null) {
                var tPos = OwnShip.GeogPosition.RLDestination(288, 4.47);
                var target = new TargetSimulation(OwnShip.MMSI + 1, tPos.Latitude, tPos.Longitude, 45, 20, 0, false);
                target.Name = $"Vessel {1}";
                // Set before the callback, so the receiver already sees the flag when it gets the
                // target.
                target.Priority = true;
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(304, 5.1);
                target = new TargetSimulation(OwnShip.MMSI + 2, tPos.Latitude, tPos.Longitude, 45, 30, 0, false);
                target.Name = $"Vessel {2}";
                target.Priority = true;
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(288, 6.71);
                target = new TargetSimulation(OwnShip.MMSI + 3, tPos.Latitude, tPos.Longitude, 45, 40, 0, false);
                target.Name = $"Vessel {3}";
                target.Priority = true;
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(307, 7.07);
                target = new TargetSimulation(OwnShip.MMSI + 4, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {4}";
                target.Priority = true;
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(357, 12);
                target = new TargetSimulation(OwnShip.MMSI + 5, tPos.Latitude, tPos.Longitude, 225, 60, 0, false);
                target.Name = $"Vessel {5}";
                target.Priority = true;
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(315, 11);
                target = new TargetSimulation(OwnShip.MMSI + 6, tPos.Latitude, tPos.Longitude, 225, 20, 0, false);
                target.Name = $"Vessel {6}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(349, 14.4);
                target = new TargetSimulation(OwnShip.MMSI + 7, tPos.Latitude, tPos.Longitude, 225, 40, 0, false);
                target.Name = $"Vessel {7}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 13);
                target = new TargetSimulation(OwnShip.MMSI + 8, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {8}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 14);
                target = new TargetSimulation(OwnShip.MMSI + 9, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {9}";
                OnAddTargetSimulation(target);

                tPos = OwnShip.GeogPosition.RLDestination(313, 15);
                target = new TargetSimulation(OwnShip.MMSI + 10, tPos.Latitude, tPos.Longitude, 0, 0, 0, false);
                target.Name = $"Vessel {10}";
                OnAddTargetSimulation(target);
            }

            // Raised even when no target handler is set.
            OnVesselSimChecked?.Invoke();
        }
    }
}
