/*
 * Accumulates report lines in append order, each string wrapped in its own SummaryItem.
 */
using System.Collections.Generic;

namespace Quamero.SkiaUI.Reporting
{
    public class Summary
    {
        public List<SummaryItem> Lines = new List<SummaryItem>();

        public void AppendLine(string line)
        {
            Lines.Add(new SummaryItem() { Line = line });
        }
    }
}
