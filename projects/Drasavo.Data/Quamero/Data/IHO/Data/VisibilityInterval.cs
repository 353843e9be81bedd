using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Quamero.Data.IHO.Data {
    /// <summary>
    /// Object/feature visibilty interval
    /// 
    /// Subclasses define how the interval end points are interpreted (ie to and/or from )
    /// </summary>
    /// <remarks>
    /// S57 ed.3.1 1.4 '... all of s575 chapter 2.1 .. all dates are UTC. There is a wholly-witin-midnight-to-midnight convention where periodic date = range, so entire range inclusve (but not for generalPurpose1-periodDateStart and -periodDateEnd which are UTC)
    /// S57 ed3.1 7.4.4.2.2 CATLIT (Category of light) code 10 "directional function" covers defining arc directions/bearings through which light sectors and specified visibility ranges (VALNMR) occur.  These bearings are either "rhumblines", ie constant-angle to true north, or else "orthodromic" ie the shortest dist from point to point source, as opposed to the "Loxodomic" curve used in rhumblines.
    /// </remarks>
    public abstract class VisibilityInterval {
        /// <summary>
        /// DateTime.MinValue and the last day of year 9999 stand for an open start and an open end.
        /// </summary>
        public static readonly DateTime UnsetStart = new DateTime(0);
        public static readonly DateTime UnsetEnd = new DateTime(9999, 12, 31);

        /// <summary>
        /// Fixed-length numeric forms are tried before free-form DateTime parsing, so an 8-digit
        /// string is always read as CCYYMMDD.
        /// </summary>
        private static Regex ccyymmdd = new Regex(@"^(\d{4})(\d{2})(\d{2})$");
        private static Regex ccyymm = new Regex(@"^(\d{4})(\d{2})$");
        private static Regex ccyy = new Regex(@"^(\d{4})$");

        /// <summary>
        /// Stored state
        /// </summary>
        protected DateTime start = UnsetStart;
        protected DateTime end = UnsetEnd;


        protected VisibilityInterval(string startString, string endString) {
            // A first byte of 127 marks the start as unknown, and the start is then treated as
            // open.
            byte startChar = 0;
            if (!string.IsNullOrEmpty(startString)) {
                startChar = Encoding.ASCII.GetBytes(startString).FirstOrDefault();
            }
            byte unknownValue = 127;
            bool startIsWild = (startChar == unknownValue);
            // The non-short-circuit | is safe here because both operands are already computed
            // bools.
            if (String.IsNullOrEmpty(startString) | startIsWild) {
                start = UnsetStart;
            } else {
                int year, month, day;
                const string dateFormatError = "Unrecognised date format";
                if (!Parse(startString, out year, out month, out day)) {
                    throw new FormatException(dateFormatError);
                }

                // A date is only built when year, month and day are all positive, so CCYY or
                // CCYYMM input leaves start and end at their unset values.
                if (year > 0 && month > 0 && day > 0 || year == -1 && month > 0) {
                    start = MakeDate(year, month, day, true);
                }
            }

            // Unlike the start, the end gets no check for byte 127 here, but Parse returns -1
            // parts for it, so the end stays UnsetEnd.
            if (string.IsNullOrEmpty(endString)) {
                end = UnsetEnd;
            } else {
                int year, month, day;
                const string dateFormatError = "Unrecognised date format";
                if (!Parse(endString, out year, out month, out day)) {
                    throw new FormatException(dateFormatError);
                }
                if (year > 0 && month > 0 && day > 0 || year == -1 && month > 0) {
                    end = MakeDate(year, month, day, false);
                }
            }

            // StartsAt and EndsAt are abstract, so this calls subclass code before the subclass
            // constructor has run. Periodic intervals skip the check because their end may fall
            // before their start, for example across a year boundary.
            if ((!IsPeriodic) && (StartsAt(DateTime.Today) > EndsAt(DateTime.Today))) {
                throw new ArgumentOutOfRangeException("end time", "End time defined and earlier than the start");
            }
        }

        public abstract DateTime StartsAt(DateTime testTime);
        public abstract DateTime EndsAt(DateTime testTime);
        public abstract bool IsPeriodic { get; }

        public bool IsEnabled {
            get {
                return IsEnabledAt(DateTime.UtcNow);
            }
        }
        /// <summary>
        /// Is the Vector Record valid at the given time?
        /// (Using Object/feature visibilty interval rules to compare start and end.)
        /// </summary>
        /// <param name="testTime"></param>
        /// <returns></returns>
        public virtual bool IsEnabledAt(DateTime testTime) {
            // Returning early avoids calling EndsAt when the test time is already before the
            // start; both bounds are inclusive.
            if (testTime < StartsAt(testTime)) {
                return false;
            }
            return (testTime >= StartsAt(testTime)) && (testTime <= EndsAt(testTime));
        }

        /// <summary>
        /// (S101 5.9.10) This will depend on the acceptible formats - IHO specific subclasses would, for
        /// example, accept ISO8601 DateTime and S57 dates, etc
        /// </summary>
        /// <param name="input"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        protected virtual bool Parse(string input, out int year, out int month, out int day) {
            // -1 marks a part that was not given; callers treat any non-positive part as "no
            // date".
            year = -1;
            day = -1;
            month = -1;

            // Empty input and input starting with byte 127 both count as parsed, with all parts
            // left at -1.
            if (string.IsNullOrEmpty(input)) {
                return true;
            }
            // no need to reference octet to UTF16 lookup, safe to byte lookup for simple 7bit ascii
            if (Encoding.ASCII.GetBytes(input)[0] == (byte)127) {
                return true;
            }

            //Year(CCYY) = decimal digits '0000' to '9999' (that is, from year 0 to year 9,999)
            //Month(MM) = decimal digits '01' to '12' for month 1 to month 12 respectively
            //Day(DD) = decimal digits '00' to '31' for day 0 to day 31 respectively
            DateTime testDate;
            Match match = ccyymmdd.Match(input);
            if (match.Success) {
                // The regex guarantees digits only, so Int32.Parse cannot throw here. Values such
                // as month 13 are range-checked later in CheckDate.
                year = Int32.Parse(match.Groups[1].Value);
                month = Int32.Parse(match.Groups[2].Value);
                day = Int32.Parse(match.Groups[3].Value);
                return true;
            }
            match = ccyymm.Match(input);
            if (match.Success) {
                year = Int32.Parse(match.Groups[1].Value);
                month = Int32.Parse(match.Groups[2].Value);
                return true;
            }
            match = ccyy.Match(input);
            if (match.Success) {
                year = Int32.Parse(match.Groups[1].Value);
                return true;
            }
            // The fallback depends on the current culture, so "01/02/2020" may give different day
            // and month values on different machines.
            if (DateTime.TryParse(input, out testDate)) {
                year = testDate.Year;
                month = testDate.Month;
                day = testDate.Day;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks that the month and day values are in range, e.g. no
        /// days > 30 in April!
        /// 
        /// Throws ArgumentOutOfRangeException for invalid values.
        /// </summary>
        /// <param name="month"></param>
        /// <param name="day"></param>
        protected void CheckDate(int year, int month, int day, bool isStart) {
            // A value of -1 means "absent" and is skipped; any other value outside 1-12 is
            // rejected.
            if (month > -1) {
                if ((month < 1) || (month > 12)) {
                    throw new ArgumentOutOfRangeException(isStart ? "Start date" : "End date", "Invalid date");
                }
            }

            if (day > -1) {
                if ((day < 1) || (day > 31)) {
                    throw new ArgumentOutOfRangeException(isStart ? "Start date" : "End date", "Invalid date");
                }

                // Rejects day 31 in months of 30 days or fewer.
                if (day > 30) {
                    switch (month) {
                        case 2:
                        case 4:
                        case 6:
                        case 9:
                        case 11: {
                                throw new ArgumentOutOfRangeException(isStart ? "Start date" : "End date", "Invalid date");
                            }
                    }
                }

                if (month == 2) {
                    if (day == 30) {
                        throw new ArgumentOutOfRangeException(isStart ? "Start date" : "End date", "Invalid date");
                    }
                    // Simple divisible-by-4 rule: 29 February 1900 passes this check, but DateTime
                    // then throws.
                    if (day == 29 && (year % 4) > 0) {
                        throw new ArgumentOutOfRangeException(isStart ? "Start date" : "End date", "Invalid date");
                    }
                }
            }
        }
        /// <summary>
        /// A start with a missing month or day falls to the 1st. An end does not, and new DateTime
        /// would throw on -1.
        /// </summary>
        protected virtual DateTime MakeDate(int year, int month, int day, bool isStart) {
            CheckDate(year, month, day, isStart); // throws Exception for invalid dates
            if ((isStart)) {
                if (month == -1) month = 1;
                if (day == -1) day = 1;
            }

            return new DateTime(year, month, day);
        }
    }
}
