/*
 * Declares members for replaying a recorded track log. These cover an own ship point list, target
 * tracks grouped under string keys and alarm history. They also include Rewind, ForwardWind, Reset
 * and StopReplay controls, running state, and an OnUpdate callback.
 */
using Drasavo.IO.NMEA.DataModel;
using System;
using System.Collections.Generic;

public interface ITrackLogReplay
{
    void StopReplay();
    ITrackHistory NextTrackPoint { get; }
    ITrackHistory LastTrackPoint { get; }
    List<ITrackHistory> ReplayOwnshipTrack { get; set; }
    Dictionary<string, List<ITrackHistory>> ReplayTargetTrack { get; set; }
    bool IsRunning { get; set; }
    DateTime ReplayStartTimeStamp { get; set; }
    Action OnUpdate { get; set; }
    void Reset();
    void ClearLists();

    void Rewind();
    void ForwardWind();
    List<IAlarmHistory> ReplayAlert { get; set; }
    string FileName { get; }
    int OwnshipIndex { get; }
    int Count { get; }
}
