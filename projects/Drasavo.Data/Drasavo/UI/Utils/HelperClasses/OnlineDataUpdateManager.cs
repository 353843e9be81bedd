using System.Threading.Tasks;
using Drasavo.Data.ENC.SQLDB;
using Quamero.Ends.WebClient;

namespace Drasavo.UI.Utils.HelperClasses
{
    /// <summary>
    /// The online chart update that AutomaticDataUpdater runs once a day: EndsManager's permit,
    /// chart and weather steps (GetUpdates), run off the caller's thread. Progress, clean-up and
    /// the rest come from EndsManager.
    /// </summary>
    public class OnlineDataUpdateManager : EndsManager
    {
        public OnlineDataUpdateManager(IENCSQLDBManager dbManager)
            : base(dbManager)
        {
        }

        /// <summary>
        /// GetUpdates reports its own failures through ProgressChanged; whether the charts are up
        /// to date afterwards is checked by the caller (AutomaticDataUpdater.OnCheckCompileComplete).
        /// </summary>
        public async Task<bool> UpdateAsync()
        {
            await Task.Run(() => GetUpdates());
            return true;
        }
    }
}
