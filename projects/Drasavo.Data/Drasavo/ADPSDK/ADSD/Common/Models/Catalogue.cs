using System;
using System.Collections.Generic;

namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    /// <summary>
    /// The viewer's installed catalogue as GetExistingCatalogue reports it.
    /// </summary>
    public class Catalogue
    {
        public IEnumerable<string> Cells { get; set; } = Array.Empty<string>();
    }
}
