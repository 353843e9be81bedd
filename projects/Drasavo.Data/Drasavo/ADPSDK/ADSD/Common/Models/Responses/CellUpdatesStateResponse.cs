/*
 * Reply listing cell update states; UpdateStates defaults to an empty array, so a reply without
 * data yields no items instead of null.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class CellUpdatesStateResponse : ViewerApiResponse
    {
        public IEnumerable<UpdateState> UpdateStates { get; set; } = Array.Empty<UpdateState>();
    }
}
