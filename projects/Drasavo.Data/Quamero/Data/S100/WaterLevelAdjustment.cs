/*
 * Holds two hash sets filled by WaterLevelAdjustmentProcess: the S-102 depth readings and the
 * S-104 water-level datasets that met the monitoring zone.
 */
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.Data.S104;
using System.Collections.Generic;

namespace Quamero.Data.S100
{
    public class WaterLevelAdjustment
    {
        public HashSet<S102Reading> S102Readings { get; private set; } = new HashSet<S102Reading>();

        public HashSet<WaterLevel> WaterLevels { get; private set; } = new HashSet<WaterLevel>();
    }
}
