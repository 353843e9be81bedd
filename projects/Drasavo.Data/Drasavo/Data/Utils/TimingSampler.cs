/*
 * Records rows of timing deltas and arbitrary values and appends them to a file as comma-separated
 * lines in batches. Callers call ResetTimer, then AddTime and AddValue to build a row, then
 * SaveSample to close it. Rows are buffered and flushed once the buffer passes WriteInterval.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Drasavo.Data.Utils
{
    public class TimingSampler
    {
        private readonly string outputPath;
        private readonly string headers;

        private readonly List<List<object>> samples = new List<List<object>>();
        private readonly List<object> currentSample = new List<object>();

        private double lastSample;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private bool firstWrite = true;
        public int WriteInterval { get; set; } = 10;

        public TimingSampler(string outputPath, params string[] headers)
        {
            this.outputPath = outputPath;
            this.headers = string.Join(",", headers);
        }

        public void ResetTimer()
        {
            lastSample = 0;
            stopwatch.Restart();
        }

        public void AddTime()
        {
            var now = stopwatch.Elapsed.TotalMilliseconds;
            // Stores the milliseconds since the previous AddTime or ResetTimer, not since the
            // start: calls at 5 ms and 12 ms store 5 and 7.
            currentSample.Add(now - lastSample);
            lastSample = now;
        }

        public void AddValue(object val)
        {
            currentSample.Add(val);
        }

        public void SaveSample()
        {
            // Copied because currentSample is cleared and reused for the next row.
            samples.Add(currentSample.ToList());
            currentSample.Clear();

            // The test is strictly greater, so with the default of 10 the file is written on the
            // eleventh saved row; rows below that threshold stay in memory.
            if (samples.Count > WriteInterval)
            {
                Write();
                samples.Clear();
            }
        }

        private void Write()
        {
            var output = new List<string>();

            // The header goes out once per instance, and because lines are appended, a file reused
            // by a new instance gets another header line.
            if (firstWrite)
            {
                output.Add(headers);
                firstWrite = false;
            }

            output.AddRange(samples.Select(m => string.Join(",", m)));

            File.AppendAllLines(outputPath, output);
        }
    }
}
