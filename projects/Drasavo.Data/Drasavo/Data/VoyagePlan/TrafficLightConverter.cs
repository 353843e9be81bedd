/*
 * Maps an ENC's on-board status, permit and checklist state to a traffic light. Each check can
 * overwrite the one before, so later checks win: an ignored checklist item gives Red over
 * everything, an expired permit gives None over an expiring one (Red), and any of these beats
 * on-board OK (Green).
 */
using Drasavo.Data.ENC.SQLDB;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.VoyagePlan
{
    public class TrafficLightConverter
    {
        public static TrafficLight GetTrafficLight(IS57ENC enc)
        {
            TrafficLight trafficLight = TrafficLight.None;

            if (enc.IsOnBoard && (OnBoardStatus)enc.OnBoardStatus == OnBoardStatus.Ok)
                trafficLight = TrafficLight.Green;

            // expiring within 30 days
            if (enc.HasPermit && enc.Permit.IsExpiringWithin30Days)
                trafficLight = TrafficLight.Red;

            if (enc.HasPermit && enc.Permit.IsExpired)
                trafficLight = TrafficLight.None;


            if (enc.CheckListItem is ProductCheckListItem && ((ProductCheckListItem)enc.CheckListItem).OnBoardStatus == OnBoardStatus.Ignore)
                trafficLight = TrafficLight.Red;

            return trafficLight;
        }
    }
}
