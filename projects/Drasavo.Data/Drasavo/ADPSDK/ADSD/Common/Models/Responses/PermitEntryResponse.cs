/*
 * Reply listing permit entries; PermitEntries defaults to an empty array, so an absent list
 * enumerates nothing.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class PermitEntryResponse : ViewerApiResponse
    {
        public IEnumerable<PermitEntry> PermitEntries { get; set; } = Array.Empty<PermitEntry>();
    }
}
