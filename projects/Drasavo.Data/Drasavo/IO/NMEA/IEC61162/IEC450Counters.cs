/*
 * Keeps process-wide error and success tallies for message parsing. Each tally is publicly
 * readable and changes only through its Inc method. Every Inc method adds one, and once a counter
 * has reached Int32.MaxValue it sets the counter back to 0 instead of overflowing. The two methods
 * that take an exception also pass it to ExceptionHandler with a fixed label.
 */
using Drasavo.Data.General;
using System;

namespace Drasavo.IO.NMEA.IEC61162
{
    public static class IEC450Counters
    {
        /// <summary>
        /// All counters start at 0 and are static, so they accumulate across every parser in the
        /// process.
        /// </summary>
        public static int TagFormatError { get; private set; }
        public static int TagCheckSumError { get; private set; }
        public static int TagSyntaxError { get; private set; }
        public static int TagFrameError { get; private set; }
        public static int SentenceFormatError { get; private set; }
        public static int SucessCount { get; private set; }
        public static int NoHeaderCount { get; private set; }
        public static int BinaryFileErrorCount { get; private set; }

        public static void IncTagBlockFormatError(Exception ex)
        {
            // Example: a counter at Int32.MaxValue becomes 0 on the next call, not a negative
            // number.
            if (TagFormatError < Int32.MaxValue)
                TagFormatError = TagFormatError + 1;
            else
                TagFormatError = 0;
            new ExceptionHandler(ex, "Tag Block Format Error");
        }

        public static void IncTagCheckSumError()
        {
            if (TagCheckSumError < Int32.MaxValue)
                TagCheckSumError = TagCheckSumError + 1;
            else
                TagCheckSumError = 0;
        }

        public static void IncTagSyntaxError()
        {
            if (TagSyntaxError < Int32.MaxValue)
                TagSyntaxError = TagSyntaxError + 1;
            else
                TagSyntaxError = 0;
        }

        public static void IncTagFrameError()
        {
            if (TagFrameError < Int32.MaxValue)
                TagFrameError = TagFrameError + 1;
            else
                TagFrameError = 0;

        }

        public static void IncSentenceFormatError()
        {
            if (SentenceFormatError < Int32.MaxValue)
                SentenceFormatError = SentenceFormatError + 1;
            else
                SentenceFormatError = 0;

        }

        public static void IncSuccessCount()
        {
            if (SucessCount < Int32.MaxValue)
                SucessCount = SucessCount + 1;
            else
                SucessCount = 0;
        }

        public static void IncNoHeaderCount()
        {
            if (NoHeaderCount < Int32.MaxValue)
                NoHeaderCount = NoHeaderCount + 1;
            else
                NoHeaderCount = 0;
        }

        public static void IncBinaryFileErrorCount(Exception ex)
        {
            if (BinaryFileErrorCount < Int32.MaxValue)
                BinaryFileErrorCount = BinaryFileErrorCount + 1;
            else
                BinaryFileErrorCount = 0;
            // The count in the log text is the value after this call's increment.
            new ExceptionHandler(ex, "Binary File Error, count: " + BinaryFileErrorCount.ToString());
        }
    }
}
