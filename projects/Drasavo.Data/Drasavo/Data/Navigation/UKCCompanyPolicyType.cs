using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// Areas are listed from open sea to alongside, and the member spelt Bearthing is the one shown
    /// as "Alongside or in Harbor".
    /// </summary>
    public enum UKCCompanyPolicyType
    {
        #region Enum Members

        /// <summary>
        /// Open Sea
        /// </summary>
        [EnumDisplayString(DisplayString = "Open Sea")]
        OpenSea,

        /// <summary>
        /// Coastal (20m of Grounding Line)
        /// </summary>
        [EnumDisplayString(DisplayString = "Coastal (20m of Grounding Line)")]
        Coastal,

        /// <summary>
        /// Approach Channels or Fairway or SBM/CBM
        /// </summary>
        [EnumDisplayString(DisplayString = "Approach Channels or Fairway or SBM/CBM")]
        Approaches,

        /// <summary>
        /// Alongside or in Harbor
        /// </summary>
        [EnumDisplayString(DisplayString = "Alongside or in Harbor")]
        Bearthing,

        #endregion
    }
}
