/*
 * Holds area descriptions in a list that starts empty and is filled in place.
 */
using System.Collections.Generic;

namespace Quamero.Data.CM93.Data
{
    public class AreaSet
    {
        public List<AreaDescription> Areas { get; private set; } = new List<AreaDescription>();
    }
}
